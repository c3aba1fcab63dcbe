/*
 * Goes through the SkinnedMeshRenderers under this object, turns off shadow casting, shadow
 * receiving, light probes and reflection probes on each, and raises the render queue of every
 * renderer whose name starts with "_s". The amount added comes from the two characters after that
 * prefix. Renderers without the prefix are collected into a second list but get no queue change.
 */
namespace LandeLor.Game.Common
{
    public class PlayerModelRenderQueue : UnityEngine.MonoBehaviour
    {
        void Awake()
        {

        }

        void Start()
        {

        }

        void Update()
        {
        }

        private void SetupRenderQueue()
        {
            var renders = GetComponentsInChildren<UnityEngine.SkinnedMeshRenderer>();
            var opacityMeshList = new System.Collections.Generic.List<MeshInfo>();
            var cutoutMeshList = new System.Collections.Generic.List<MeshInfo>();
            foreach(var mesh in renders) {
                if (mesh.name.StartsWith("_s")) {
                    // A name shorter than four characters, such as "_s1", makes Substring throw.
                    // If parsing fails, for example with "_sAB", prioNum stays 0. For "_s05body"
                    // the value is 5, and "_s-1" gives -1, which lowers the queue.
                    var prio = mesh.name.Substring(2, 2);
                    var prioNum = 0;
                    int.TryParse(prio, out prioNum);
                    var mi = new MeshInfo();
                    mi.mesh = mesh;
                    mi.prio = prioNum;
                    opacityMeshList.Add(mi);
                }
                else {
                    var mi = new MeshInfo();
                    mi.mesh = mesh;
                    mi.prio = 0;
                    cutoutMeshList.Add(mi);
                }
                mesh.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
                mesh.receiveShadows = false;
                mesh.useLightProbes = false;
                mesh.reflectionProbeUsage = UnityEngine.Rendering.ReflectionProbeUsage.Off;
            }
            foreach(var mi in opacityMeshList) {
                // Renderer.materials hands back per-renderer material instances, so the offset
                // changes only this renderer and not the shared asset.
                foreach(var mat in mi.mesh.materials) {
                    mat.renderQueue += mi.prio;
                }
            }
            opacityMeshList.Clear();
        }

        private class MeshInfo
        {
            public UnityEngine.SkinnedMeshRenderer mesh;
            public int prio;
        }
    }
}
