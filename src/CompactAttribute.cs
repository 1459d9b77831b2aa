/*
 * Declares a data-less Unity PropertyAttribute, so fields can be tagged with it and nothing more.
 */
using UnityEngine;

public class CompactAttribute : PropertyAttribute {

}
