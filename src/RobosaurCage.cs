/*
 * Opens a cage once every RobosaurGate in the scene has been passed in numbered order. Start finds
 * the gates, numbers them from 1 and writes their labels, and each gate advances CurrentIndex.
 * Update opens the cage once the count reaches the number of gates.
 */
using UnityEngine;
using UnityEngine.UI;
public class RobosaurCage : MonoBehaviour
{
    public GameObject OpenFX;
    public GameObject Spawner;
    public bool Opened;
    public Animation Anim;
    public RobosaurGate[] Gates;
    public int CurrentIndex;
    public MeshRenderer lightMesh;
    public Material onMaterial;
    public GameObject Lid;
    private void Awake()
    {
        CurrentIndex = 0;
    }
    void Start()
    {
        // Gates are numbered in the order FindObjectsOfType returns them.
        Gates = FindObjectsOfType<RobosaurGate>();
        for (int i = 0; i < Gates.Length; i++)
        {
            Gates[i].Cage = this;
            Gates[i].OrderNumber = (i + 1);
            Gates[i].Number.text = Gates[i].OrderNumber.ToString();
            Gates[i].Number2.text = Gates[i].Number.text;
        }
    }
    void Update()
    {
        // With no gates found, the cage opens on the first Update.
        if (!Opened && CurrentIndex >= Gates.Length)
        {
            GetComponentInChildren<Entity>().enabled = true;
            Opened = true;
            Anim.Play("Open");
            Lid.SetActive(false);
            OpenFX.SetActive(true);
            Spawner.SetActive(true);
            // Removing the component stops Update, so the opening runs only once.
            Destroy(this);
        }
    }
    public void ResetGates()
    {
        // Resets the count and lights, so the gates count again from the first.
        CurrentIndex = 0;
        for (int i = 0; i < Gates.Length; i++)
        {
            // Only the gate lights are switched off here.
            Gates[i].DeactivateGate();
        }
    }
}
