/*
 * Acts as one numbered checkpoint: when the followed entity enters, it lights up and advances the
 * cage's count, but only if it is the next number.
 */
using UnityEngine;
using UnityEngine.UI;
public class RobosaurGate : MonoBehaviour
{
    public int OrderNumber;
    public Text Number;
    public Text Number2;
    public RobosaurCage Cage;
    public MeshRenderer LightMesh;
    public Material OnMaterial;
    public Material OffMaterial;
    public AudioSource Source;
    public AudioClip Sound;
    public void DeactivateGate()
    {
        LightMesh.material = OffMaterial;
    }
    private void OnTriggerEnter(Collider Col)
    {
        if (Col.GetComponentInParent<Entity>() != null&&Engine.Instance.IsFollowingEnt(Col.GetComponentInParent<Entity>()))
        {
            // With CurrentIndex at 2, only gate 3 is accepted; gates entered out of order, or
            // after the cage has opened, do nothing.
            if (Cage != null && !Cage.Opened && OrderNumber == Cage.CurrentIndex + 1)
            {
                Source.PlayOneShot(Sound);
                LightMesh.material = OnMaterial;
                Cage.CurrentIndex++;
                enabled = false;
            }
        }
    }
}
