/*
 * Declares a stateless class whose public parameterless constructor does nothing, so instances
 * carry no data.
 */
using System.Xml.Schema;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using LanbeTix;
using static LanbeTix.Math;
using LanbeTix.Gfx;
using LanbeTix;

namespace LanbeTix.Gfx
{
    public class LayoutAnimManager
    {
        public LayoutAnimManager()
        {
        }
    }
}
