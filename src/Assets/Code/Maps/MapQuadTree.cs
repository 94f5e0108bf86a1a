using System.Collections.Generic;
using UnityEngine;

namespace Assets.Code.Maps
{
    /// <summary>
    /// The map's spatial index. The root covers the map's area (x by z, from its own position) and
    /// is split in quarters down to branches no wider than LeafSize. A few times a second every
    /// ActiveThing of the map is sorted into the branch under it, which becomes its Branch, and each
    /// branch lists what is in it and in the branches around it as ObjectsVisible.
    /// </summary>
    public class MapQuadTree : MonoBehaviour
    {
        /// <summary>
        /// The area this tree covers: x along the world x axis, y along the world z axis.
        /// </summary>
        public Vector2 _size;

        /// <summary>
        /// A branch wider or deeper than this is split in four.
        /// </summary>
        public float LeafSize = 50f;

        /// <summary>
        /// How often per second the root sorts the things again.
        /// </summary>
        public float RefreshesPerSecond = 4f;

        /// <summary>
        /// The things in this branch and in the branches next to it (a fresh list each refresh, so
        /// a caller may go on reading the one it has). Empty on a tree that is split.
        /// </summary>
        public List<ActiveThing> ObjectsVisible = new List<ActiveThing>();

        private MapQuadTree _root;
        private MapQuadTree[] _children;
        private Vector2 _corner;
        private List<MapQuadTree> _leaves;
        private List<MapQuadTree> _neighbours;
        private readonly List<ActiveThing> _objectsInside = new List<ActiveThing>();
        private float _refreshTime;

        private bool IsBuilt
        {
            get { return _root != null; }
        }

        private void Update()
        {
            if (IsBuilt && _root != this)
                return;
            _refreshTime += Time.deltaTime;
            if (!IsBuilt || _refreshTime >= 1f / RefreshesPerSecond)
                ForceRefresh();
        }

        /// <summary>
        /// Sorts every ActiveThing of the map into its branch now, and sets its Branch.
        /// </summary>
        public void ForceRefresh()
        {
            if (IsBuilt && _root != this)
            {
                _root.ForceRefresh();
                return;
            }
            if (!IsBuilt)
                BuildRoot();
            _refreshTime = 0;

            foreach (MapQuadTree leaf in _leaves)
                leaf._objectsInside.Clear();
            if (Map.Instance != null)
            {
                foreach (ActiveThing thing in Map.Instance.ActiveThings)
                {
                    if (thing == null)
                        continue;
                    Vector3 position = thing.transform.position;
                    MapQuadTree leaf = GetTreeFor(new Vector2(position.x, position.z));
                    leaf._objectsInside.Add(thing);
                    thing.Branch = leaf;
                }
            }
            foreach (MapQuadTree leaf in _leaves)
            {
                var visible = new List<ActiveThing>();
                foreach (MapQuadTree neighbour in leaf._neighbours)
                    visible.AddRange(neighbour._objectsInside);
                leaf.ObjectsVisible = visible;
            }
        }

        /// <summary>
        /// The smallest branch that holds the point (world x, world z); a point off the map gets
        /// the branch at the nearest edge.
        /// </summary>
        public MapQuadTree GetTreeFor(Vector2 point)
        {
            if (!IsBuilt)
                BuildRoot();
            if (_children == null)
                return this;
            Vector2 middle = _corner + _size / 2;
            int index = (point.x >= middle.x ? 1 : 0) + (point.y >= middle.y ? 2 : 0);
            return _children[index].GetTreeFor(point);
        }

        private void BuildRoot()
        {
            _leaves = new List<MapQuadTree>();
            Build(this, new Vector2(transform.position.x, transform.position.z), _size);
            foreach (MapQuadTree leaf in _leaves)
            {
                // The branches share one size, so the ones around a branch are found one branch
                // width away in each of the eight directions.
                leaf._neighbours = new List<MapQuadTree> { leaf };
                Vector2 middle = leaf._corner + leaf._size / 2;
                for (int x = -1; x <= 1; x++)
                {
                    for (int y = -1; y <= 1; y++)
                    {
                        Vector2 point = middle + new Vector2(x * leaf._size.x, y * leaf._size.y);
                        if ((x == 0 && y == 0) || !Contains(point))
                            continue;
                        MapQuadTree neighbour = GetTreeFor(point);
                        if (!leaf._neighbours.Contains(neighbour))
                            leaf._neighbours.Add(neighbour);
                    }
                }
            }
        }

        private void Build(MapQuadTree root, Vector2 corner, Vector2 size)
        {
            _root = root;
            _corner = corner;
            _size = size;
            if (size.x <= LeafSize && size.y <= LeafSize)
            {
                root._leaves.Add(this);
                return;
            }
            _children = new MapQuadTree[4];
            Vector2 half = size / 2;
            for (int i = 0; i < 4; i++)
            {
                var child = new GameObject("Branch " + i).AddComponent<MapQuadTree>();
                child.transform.SetParent(transform, false);
                child.LeafSize = LeafSize;
                child.Build(root, corner + new Vector2(i % 2 * half.x, i / 2 * half.y), half);
                _children[i] = child;
            }
        }

        private bool Contains(Vector2 point)
        {
            return point.x >= _corner.x && point.x < _corner.x + _size.x && point.y >= _corner.y && point.y < _corner.y + _size.y;
        }
    }
}
