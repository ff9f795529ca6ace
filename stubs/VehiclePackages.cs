// Stand-ins for the car-physics package's settings (RCC_Settings) and the vehicle package's follow
// camera (VehicleCamera): only the fields src/ sets.
using UnityEngine;

public class RCC_Settings {
    public static RCC_Settings Instance = new RCC_Settings();
    public bool useAccelerometerForSteering;
    public bool useSteeringWheelForSteering;
}

public class VehicleCamera : Behaviour {
    public Transform target;
}
