/*
 * Publishes itself as the static Instance in Start; once StartMove is set, it slides 1.2 units
 * along x each frame, so its speed follows frame rate.
 */
using UnityEngine;

public class EarthMove : MonoBehaviour
{
    public static EarthMove Instance;
    public bool StartMove;

    void Start()
    {
        Instance = this;
    }

    void Update()
    {
        if (StartMove)
        {
            transform.position = new Vector3(
                            transform.position.x + 1.2f,
                            transform.position.y,
                            transform.position.z);
        }
    }
}
