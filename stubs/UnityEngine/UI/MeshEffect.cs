// Stand-in for UnityEngine.UI (Unity's UI system): BaseMeshEffect and VertexHelper, the vertices and
// triangles of a graphic's mesh that effects read and change (the stand-in builds no mesh, so a helper
// starts empty), and the UIVertex record (namespace UnityEngine).
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public abstract class BaseMeshEffect : UIBehaviour
    {
        public abstract void ModifyMesh(VertexHelper vh);
    }

    public class VertexHelper
    {
        private readonly List<UIVertex> _vertices = new List<UIVertex>();
        private readonly List<int> _indices = new List<int>();

        public int currentVertCount
        {
            get { return _vertices.Count; }
        }

        public void PopulateUIVertex(ref UIVertex vertex, int i)
        {
            vertex = _vertices[i];
        }

        public void SetUIVertex(UIVertex vertex, int i)
        {
            _vertices[i] = vertex;
        }

        /// <summary>One vertex per triangle corner, in index order (as Unity's stream).</summary>
        public void GetUIVertexStream(List<UIVertex> stream)
        {
            stream.Clear();
            foreach (var index in _indices)
            {
                stream.Add(_vertices[index]);
            }
        }
    }
}

namespace UnityEngine
{
    public struct UIVertex
    {
        public Vector3 position;
        public Color32 color;
    }
}
