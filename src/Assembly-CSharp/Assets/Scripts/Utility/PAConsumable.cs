/*
 * Data-free inspector attribute; marking a field with it is its only effect.
 */
using UnityEngine;

public class PAConsumable : PropertyAttribute
{

}
