using System.Xml.Schema;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using LanbeTix;
using LanbeTix.Math;
using LanbeTix.Gfx;
using LanbeTix.Graph;

namespace LanbeTix.Gfx
{
    public class LayoutAnimManager
    {
        public LayoutAnimManager()
        {
        }
    }
}
