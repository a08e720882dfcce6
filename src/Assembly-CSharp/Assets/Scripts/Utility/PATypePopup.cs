/*
 * Inspector attribute that stores one System.Type, given at construction.
 */
using System;
using UnityEngine;

public class PATypePopup : PropertyAttribute
{
    public Type type;

    public PATypePopup(Type type)
    {
        this.type = type;
    }
}
