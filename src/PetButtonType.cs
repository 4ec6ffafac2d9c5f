/*
 * Kind of pet care button: Food is zero and Toy is one.
 */
using UnityEngine;

public enum PetButtonType
{
    Food,
    Toy
}
