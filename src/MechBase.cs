/*
 * Opens a base once every node object is destroyed or missing, lighting one lamp per node as each
 * goes down. Each node's status latches true and never resets; when all are set, or TestOpen is
 * on, the listed destructibles are re-enabled, the open effect and spawner switch on, and two
 * seconds later the animation plays and this component removes itself.
 */
using System.Collections.Generic;
using UnityEngine;

public class MechBase : MonoBehaviour
{
    public GameObject[] Nodes;
    public GameObject[] NodeFX;
    public GameObject[] Lights;
    bool[] Status;
    public Material LightOnMaterial;
    public GameObject Spawner;
    public Animation Anim;
    public GameObject OpenFX;
    public bool TestOpen;
    public bool DestructibleWhenOpen;
    public List<GameObject> WhenOpenDestructibles;

    public double StartAnim = 0;

    private void Awake()
    {
        // Status parallels Nodes by index; NodeFX and Lights are read with the same index, so they
        // need at least as many entries as Nodes.
        Status = new bool[Nodes.Length];

        if ( DestructibleWhenOpen )
        {
            foreach ( GameObject part in WhenOpenDestructibles )
            {
                DestroyIt.Destructible[] destructibles = part.GetComponentsInChildren<DestroyIt.Destructible>();

                foreach ( DestroyIt.Destructible destructible in destructibles )
                    destructible.enabled = false;
            }
        }
    }

    private void Update()
    {
        bool CanOpen = true;

        for ( int i = 0; i < Nodes.Length; i++ )
        {
            // A node that is null counts as destroyed, same as one whose Destructible reports
            // IsDestroyed.
            if ( Nodes[i] == null || Nodes[i].GetComponent<DestroyIt.Destructible>().IsDestroyed )
            {
                if ( !Status[i] )
                {
                    NodeFX[i].SetActive(true);
                    Lights[i].GetComponent<MeshRenderer>().material = LightOnMaterial;
                    Status[i] = true;
                }
            }

            if ( !Status[i] )
                CanOpen = false;
        }

        // TestOpen forces the opening sequence even with nodes still standing, e.g. two of three
        // destroyed.
        if ( TestOpen )
            CanOpen = true;

        if ( CanOpen )
        {
            if ( DestructibleWhenOpen )
            {
                foreach ( GameObject part in WhenOpenDestructibles )
                {
                    DestroyIt.Destructible[] destructibles = part.GetComponentsInChildren<DestroyIt.Destructible>();

                    foreach ( DestroyIt.Destructible destructible in destructibles )
                        destructible.enabled = true;
                }
            }

            // StartAnim 0 marks the sequence as not started; the first open frame schedules the
            // animation two seconds ahead.
            if ( StartAnim == 0 )
            {
                StartAnim = Time.timeSinceLevelLoad + 2f;
                OpenFX.SetActive(true);
                Spawner.SetActive(true);
            }
            else if ( Time.timeSinceLevelLoad > StartAnim )
            {
                Anim.Play();
                // Removing only this component stops Update, so the opening sequence runs once.
                Destroy(this);
            }
        }
    }
}
