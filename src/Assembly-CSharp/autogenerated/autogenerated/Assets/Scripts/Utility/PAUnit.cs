/*
 * Empty inspector attribute; marking a field with it is all it does.
 */
using UnityEngine;

public class PAUnit : PropertyAttribute
{
}
