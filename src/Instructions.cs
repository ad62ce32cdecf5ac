/*
 * Declares the InstructionType value set and SavedSpeed, which holds two Vector3 fields.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public enum InstructionType
{
    Cars,
    WheelieCars,
    Helicopter,
    Tank,
    Mech,
    Hydrant,
    VendingMachine,
    StuntCar,
    Crane,
    PopUp,
    PopUpControlled,
    BigRig,
    SimpleExplode,
    UFO,
    Globe,
    AttackHelicopter,
    HumanNormal,
    FerrisWheel,
    Tornado,
    Cow,
    Robosaur,
    Normal

}

/// <summary>
/// Serializable lets Unity save SavedSpeed as a field of serialized objects.
/// </summary>
[Serializable]
public struct SavedSpeed
{
    public Vector3 Vel;
    public Vector3 AngV;
}
