/*
 * Finds the usable point on the map closest to a screen or world position. The public
 * GetNearestPoint stores the ground point and search flags, then the private overload rebuilds the
 * map bounds, the units that block placement and the tile keys they cover. It then runs
 * Iterator_XZ for each index from 0 up to 499 until one yields tiles that are in bounds and not
 * disabled. The closest such tile is refined toward the target by a binary search, and the result
 * may be pushed out by the object's radius. Tiles stay cached by key across searches.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Tile
{
    [System.Serializable]
    public class Search
    {
        [SerializeField]
        private float size;
        /// <summary>
        /// Entity ids, not units, so each later pass looks the unit up again and skips ones that
        /// are gone.
        /// </summary>
        private BetterList<int> unitList = new BetterList<int>();
        private Coord min;
        private Coord max;
        private Map map;
        private Vector3 center;
        /// <summary>
        /// Never cleared, so each Tile keeps the bitmap Area it read when first created.
        /// </summary>
        private Dictionary<int, Tile> tileDic = new Dictionary<int, Tile>();
        /// <summary>
        /// Keys of tiles covered by blocking units, rebuilt on every search.
        /// </summary>
        private HashSet<int> disableDic = new HashSet<int>();
        private SearchEnum searchType;
        /// <summary>
        /// Cleared once per search; filled only for the first index that finds any valid tile.
        /// </summary>
        private List<Tile> nearestList = new List<Tile>();
        private Iterator_XZ searchingTile_XZ = new Iterator_XZ(Coord.zero, 0);

        /// <summary>
        /// Static, so every Search instance reuses the same ray.
        /// </summary>
        static private Ray searchRay;

        public Search(float _size)
        {
            size = _size;
        }

        public Search() : this(1f)
        {
            
        }

        /// <summary>
        /// True only when every bit of _type is set, so a combined flag needs all its parts.
        /// </summary>
        public bool IsEnabled(SearchEnum _type)
        {
            return (searchType & _type) == _type;
        }

        /// <summary>
        /// Packs x into the high 16 bits with the sign bit marking negatives, and z into the low
        /// bits with 0x8000 marking negatives. Example: (3, -2) gives (3 &lt;&lt; 16) | (0x8000 |
        /// 2) = 196608 | 32770 = 229378. Keys stay distinct for magnitudes below 32768.
        /// </summary>
        public int MakeKey(int _x, int _z)
        {
            return
                (_x >= 0 ? (_x << 16) : int.MinValue | (-_x << 16)) |
                (_z >= 0 ? _z : 0x8000 | -_z);
        }

        /// <summary>
        /// Bounds come from the current map's collider, converted to tile coordinates with the tile
        /// size.
        /// </summary>
        private void MakeCoordMinMax()
        {
            map = MainSystem.level.map;
            Collider collider = map.GetComponent<Collider>();
            
            min = new Coord(collider.bounds.min, size);
            max = new Coord(collider.bounds.max, size);
        }

        /// <summary>
        /// Movable units count only with UNIT, structures only with STRUCTURE; units of any other
        /// type are always included.
        /// </summary>
        private void MakeUnitList()
        {
            unitList.Clear();

            for (int i = 0, n = UnitManager.UnitList.Count; i < n; ++i)
            {
                Unit unit = UnitManager.UnitList.GetAt(i);
                GameEntityMajorType type = unit.property.UnitType;

                if (!IsEnabled(SearchEnum.UNIT) && type.IsMovableUnit()) continue;
                if (!IsEnabled(SearchEnum.STRUCTURE) && type.IsStructure()) continue;

                unitList.Add(unit.EntityID);
            }
        }

        private void MakeTileDisableDictionary()
        {
            disableDic.Clear();

            for (int i = 0; i < unitList.size; ++i)
            {
                Unit unit = UnitManager.GetUnit(unitList[i]);
                if (unit == null) continue;

                // Positions and radii are scaled into tile units before rounding.
                Vector3 position = unit.position / size;
                float radius = unit.radius / size;

                // Floor and ceiling widen the covered square outward: x 2.3 with radius 0.5 covers
                // tiles 1 to 3.
                int xMin = Mathf.FloorToInt(position.x - radius);
                int xMax = Mathf.CeilToInt(position.x + radius);
                int zMin = Mathf.FloorToInt(position.z - radius);
                int zMax = Mathf.CeilToInt(position.z + radius);

                for (int x = xMin; x <= xMax; ++x)
                {
                    for (int z = zMin; z <= zMax; ++z)
                    {
                        disableDic.Add(MakeKey(x, z));
                    }
                }
            }
        }

        private Tile GetTile(Coord _coord)
        {
            int key = MakeKey(_coord.x, _coord.z);
            Tile value = null;

            if (!tileDic.TryGetValue(key, out value))
            {
                tileDic.Add(key, value = new Tile(_coord, key, size));
            }

            return value;
        }

        private bool IsTileDisable(Tile _tile)
        {
            // BITMAP and TERRAIN both test the bitmap value cached in Area; only BITMAP and
            // TOWERAREA are also tested per point in BinarySearch.
            if (IsEnabled(SearchEnum.BITMAP) && !_tile.Area)
            {
                return true;
            }
            
            if (IsEnabled(SearchEnum.TOWERAREA) && !map.TowerArea.GetValue(_tile.Point))
            {
                return true;
            }

            if (IsEnabled(SearchEnum.TERRAIN) && !_tile.Area)
            {
                return true;
            }

            return disableDic.Contains(_tile.Key);
        }

        /// <summary>
        /// Compares tile coordinates against the bounds from MakeCoordMinMax, so that must run
        /// first.
        /// </summary>
        private bool IsCoordOutOfBound(float _x, float _z)
        {
            return _x < min.x || _x > max.x || _z < min.z || _z > max.z;
        }

        private bool IsNearestTileExist(int _index, Coord _coord, bool isDragObject)
        {
            // InsideTower를 판별해야할 때 IsDragObject로 함께 판별한다.
            if (IsEnabled(SearchEnum.TOWERAREA) & isDragObject)
                searchingTile_XZ.Init(_coord, _index, map);
            else
                searchingTile_XZ.Init(_coord, _index, null);

            CollectNearestList(searchingTile_XZ);
            return nearestList.Count > 0; 
        }

        private void CollectNearestList(IIterator _iter)
        {
            while (_iter.Next())
            {
                if (IsCoordOutOfBound(_iter.Value.x, _iter.Value.z)) continue;

                Tile tile = GetTile(_iter.Value);
                if (IsTileDisable(tile)) continue;

                // Squared distance to the target is the sort key used by Tile.CompareTo.
                tile.CompareKey = (center - tile.Point).sqrMagnitude;
                nearestList.Add(tile);
            }
        }

        /// <summary>
        /// Bisects between a point one step past the tile away from the target and one step toward
        /// it, each axis step clamped to size. If the midpoint fails a check, the far end moves in;
        /// otherwise the start moves up. The start is returned. Example: start x 5, target 2, size
        /// 1: end 4, start 6; eight halvings leave an interval of 2/256.
        /// </summary>
        private Vector3 BinarySearch(Vector3 _start)
        {
            Vector3 sub = center - _start;

            sub.x = Mathf.Clamp(sub.x, -size, size);
            sub.z = Mathf.Clamp(sub.z, -size, size);

            Vector3 end = _start + sub;
            _start -= sub;

            for (int i = 0; i < 8; ++i)
            {
                Vector3 middle = (_start + end) * 0.5f;

                if (IsEnabled(SearchEnum.BITMAP) && !map.Bitmap.GetValue(middle))
                {
                    end = middle;
                    continue;
                }

                if (IsEnabled(SearchEnum.TOWERAREA) && !map.TowerArea.GetValue(middle))
                {
                    end = middle;
                    continue;
                }

                if (IsEnabled(SearchEnum.TERRAIN))
                {
                    // Casts from 10 units above the midpoint straight down, up to 1000 units,
                    // against the Terrain layer only.
                    searchRay.origin = middle + Vector3.up * 10f;
                    searchRay.direction = Vector3.up * -1f;
                    RaycastHit hit;

                    if (!Physics.Raycast(searchRay, out hit, 1000f, 1 << LayerMask.NameToLayer("Terrain")))
                    {
                        end = middle;
                        continue;
                    }
                }

                _start = middle;
            }

            return _start;
        }

        private Vector3 GetNearestPoint(int _index)
        {
            // 이진 탐색으로 가능한 유효위치를 구한다.
            nearestList.Sort();
            // After the ascending sort, index 0 is the tile closest to the target.
            Tile tile = nearestList[0];

            Vector3 result = BinarySearch(tile.Point);

            return result;
        }

        private bool GetNearestPoint(out Vector3 _result, bool isDragObject)
        {
            // With no flags there is nothing to test, so the target itself is returned.
            if (searchType == 0)
            {
                _result = center;
                return true;
            }

            Coord start = new Coord(center, size);

            // The bounds, unit list and disabled keys must be rebuilt in this order before any
            // tiles are collected.
            MakeCoordMinMax();
            MakeUnitList();
            MakeTileDisableDictionary();

            nearestList.Clear();

            for (int i = 0; i < 500; ++i)
            {
                if (IsNearestTileExist(i, start, isDragObject))
                {
                    _result = GetNearestPoint(i);
                    return true;
                }
            }

            // When no index up to 499 yields a tile, the result is zero and false is returned.
            _result = Vector3.zero;
            return false;
        }

        public bool GetNearestPoint(Vector3 _position, PositionEnum _positionType, SearchEnum _searchType, out Vector3 _result, float objectRadius = 0f ,bool isDragObject = false)
        {
            if (_positionType == PositionEnum.SCREEN)
            {
                Ray ray = Camera.main.ScreenPointToRay(_position);
                // Intersects the camera ray with the ground plane y = 0: origin y 10 and direction
                // y -0.5 gives distance 20 along the ray.
                _position = ray.origin - ray.direction * ray.origin.y / ray.direction.y;
            }

            center = _position;
            searchType = _searchType;
            bool result = GetNearestPoint(out _result, isDragObject);

            // A result 0.25 or more from the target on any axis counts as moved.
            if (Mathf.Abs(center.x - _result.x) >= 0.25f || Mathf.Abs(center.y - _result.y) >= 0.25f || Mathf.Abs(center.z - _result.z) >= 0.25f)
            {
                //유효하지 않은 영역이면 오브젝트의 반지름만큼 더 밀어낸 위치로 조정해줍니다.
                if (IsEnabled(SearchEnum.BITMAP) || IsEnabled(SearchEnum.TOWERAREA))
                {
                    // Pushes the result further from the target by objectRadius, and keeps it only
                    // if the bitmap is valid there.
                    Vector3 checkPos = _result + (_result - center).normalized * objectRadius;

                    if (MainSystem.level != null && MainSystem.level.map != null && MainSystem.level.map.Bitmap != null && MainSystem.level.map.Bitmap.GetValue(checkPos))
                    {
                        _result = checkPos;
                    }
                }
            }

            return result;
        }

        public Vector3 GetScreenToWorldPoint()
        {
            Vector3 position = TouchHelper.GetPosition();
            Ray ray = Camera.main.ScreenPointToRay(position);
            return ray.origin - ray.direction * ray.origin.y / ray.direction.y;
        }

        //타워 영역에서 벗어나는지 검사
        public bool isInsideTowerArea(Vector3 _position, PositionEnum _positionType)
        {
            // A zero position is treated as not outside.
            if ((_position == Vector3.zero))
                return false;

            if (_positionType == PositionEnum.SCREEN)
            {
                Ray ray = Camera.main.ScreenPointToRay(_position);
                _position = ray.origin - ray.direction * ray.origin.y / ray.direction.y;
            }

            // Returns true when the point lies outside the tower area. It uses the flags and map
            // of the last search, so a search with flags set must have run first.
            if (IsEnabled(SearchEnum.TOWERAREA) && !map.TowerArea.GetValue(_position))
            {
                return true;
            }

            return false;
        }
    }

    public class Tile : System.IComparable<Tile>
    {
        public Coord Coord;
        public int Key;
        public Vector3 Point;
        public bool Area;

        public float CompareKey;

        public Tile(Coord _coord, int _key, float _size)
        {
            Coord = _coord;
            Key = _key;
            // The world point is the tile coordinate scaled by size, and Area is read from the
            // bitmap at that point once.
            Point = Coord.ToVector3() * _size;
            Area = MainSystem.level.map.Bitmap.GetValue(Point);
        }

        /// <summary>
        /// Orders tiles by CompareKey ascending, which is the distance order used when sorting
        /// nearestList.
        /// </summary>
        public int CompareTo(Tile _other)
        {
            return CompareKey.CompareTo(_other.CompareKey);
        }
    }
}
