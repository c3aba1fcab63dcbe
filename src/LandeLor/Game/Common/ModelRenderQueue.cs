/*
 * Adjusts a model's meshes once, at Awake. Every child MeshRenderer gets shadows, light probes and
 * reflection probes turned off. Renderers whose name starts with "_s" have the two characters
 * after that prefix read as a number, which is added to the render queue of each of their
 * materials.
 */
using UnityEngine;

namespace LandeLor.Game.Common
{
    /// <summary>
    /// リソース表示優先度制御スクリプト
    /// </summary>
    public class ModelRenderQueue : MonoBehaviour
    {

    	private class MeshInfo{
    		public MeshRenderer mesh;
    		public int prio;
    	}
    
    	/// <summary>
    	/// 表示優先度初期値
    	/// </summary>
    	void Awake()
    	{
    		MeshRenderer[] monoArray = GetComponentsInChildren<MeshRenderer>();
    		System.Collections.Generic.List<MeshInfo> infoListW = new System.Collections.Generic.List<MeshInfo>();
    
    		MeshInfo minfo;
    		System.Collections.Generic.List<MeshInfo> infoListN = new System.Collections.Generic.List<MeshInfo>();
    		foreach (MeshRenderer mono in monoArray) {
    			if (mono.name.StartsWith ("_s")) {
    				// E.g. "_s05hair" yields "05", so 5 is added; non-numeric characters leave
    				// prio at 0, because TryParse writes 0 on failure.
    				string ustr = mono.name.Substring(2, 2); //力技
    				int prio = 0;
    				int.TryParse(ustr, out prio);
    				//	リストに格納
    				minfo = new MeshInfo();
    				minfo.mesh = mono;
    				minfo.prio = prio;
    				infoListW.Add(minfo);
    
    			} else {
    				minfo = new MeshInfo();
    				minfo.mesh = mono;
    				minfo.prio = 0;
    				infoListN.Add(minfo);
    			}
    			mono.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
    			mono.receiveShadows = false;
    			mono.useLightProbes = false;
    			mono.reflectionProbeUsage = UnityEngine.Rendering.ReflectionProbeUsage.Off;
    		}
    
    		// キュー優先度調整
    		foreach (MeshInfo info in infoListW) {
    			// Renderer.materials returns per-renderer material instances, so the queue shift
    			// doesn't touch shared materials.
    			foreach (Material mat in info.mesh.materials) {
    				mat.renderQueue += info.prio;
    			}
    		}
    		infoListW.Clear ();
    
    	}
    }
}
