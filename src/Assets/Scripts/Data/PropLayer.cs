/*
 * A concrete Layer of props, the type in which Environment stores its prop layers.
 */
using System;
using UnityEngine;

namespace Data
{
    [System.Serializable]
    public class PropLayer : Layer<Prop>
    {

    }
}
