using UnityEngine;
using UnityStandardAssets.Vehicles.Car;
 
/// <summary>
/// Drives forward at full throttle forever: no steering, no handbrake.
/// </summary>
[RequireComponent(typeof (CarController))]
public class CarAIController : MonoBehaviour
{
    // this script provides input to the car controller in the same way that the user control script does.
    // as such, it is really 'driving' the car, with no special physics or animation tricks to make the car behave properly.
 
 
    private CarController m_Car; // the car controller we want to use
 
 
    private void Awake()
    {
        // get the car controller
        m_Car = GetComponent<CarController>();
    }
 
 
    private void FixedUpdate()
    {
        // pass the input to the car!
        float h = 0;
        float v = 1;
        float handbrake = 0;
        // v fills both accel and footbrake arguments, so the car keeps accelerating.
        m_Car.Move(h, v, v, handbrake);
    }
}
