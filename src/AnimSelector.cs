/*
 * Declares an empty Unity PropertyAttribute that carries no data and works only as a marker on
 * fields.
 */
using UnityEngine;

public class AnimSelector : PropertyAttribute {

}
