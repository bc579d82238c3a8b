/*
 * Loads a per-stage bit grid and reads or changes single cells by world position. Bitmap reads a
 * header of four floats and a samples-per-unit integer, then treats the rest of the bytes as rows
 * of bits, most significant bit first. Coord is an integer XZ cell with floor-based construction
 * and a square-range test. Iterator_XZ walks the border cells of a square ring around a start
 * cell, one per Next call. After Init with a Map, each step queries map.TowerArea to decide
 * whether it keeps its Z or falls back to the start row.
 */
using UnityEngine;
using System;

namespace Tile
{
    public class Bitmap
    {
        UnityEngine.Vector2 center;
        int sampleUnit;
        int sampleLine;

        /// <summary>
        /// Byte offset where the bit grid starts. Load leaves it at 20, after the five 4-byte
        /// header values. GetValue and UpdateValue add it to their own local index.
        /// </summary>
        int index;
        byte[] byteList = null;

        public void Load(int _stageId)
        {
            // On a missing asset byteList becomes null, so GetValue returns false and UpdateValue
            // does nothing until a later Load succeeds.
            UnityEngine.TextAsset textAsset = ResourceManager.Load<UnityEngine.TextAsset>(Map.GetDataPathByStageId(_stageId, LevelResourceType.ResourceBitmap));

            if (textAsset == null || textAsset.bytes == null)
            {
                Debug.LogError("Failed BitmapLoad stageId : " + _stageId);
                byteList = null;
                return;
            }

            index = 0;

            byteList = textAsset.bytes;
            // Vy is read only to step past its four bytes; the row width comes from Vx alone.
            float Vx = BitConverter.ToSingle(byteList, index); index += 4;
            float Vy = BitConverter.ToSingle(byteList, index); index += 4;
            center.x = BitConverter.ToSingle(byteList, index); index += 4;
            center.y = BitConverter.ToSingle(byteList, index); index += 4;

            sampleUnit = BitConverter.ToInt32(byteList, index); index += 4;

            // Cells per row, truncated: Vx = 50 and sampleUnit = 4 give 200 cells, so one row
            // spans 25 bytes.
            sampleLine = (int)(Vx * sampleUnit);
        }

        public bool GetValue(UnityEngine.Vector3 _point)
        {
            if (byteList == null) return false;

            // Columns and rows grow as world x and z fall below center. With center.x = 25 and
            // sampleUnit = 4, point.x = 20 gives column 20. The cast truncates toward zero.
            int x = (int)((-_point.x + center.x) * sampleUnit);
            int y = (int)((-_point.z + center.y) * sampleUnit);

            // Bit number in row-major order: row 2, column 20 and 200 cells per row give bit 420.
            // That is byte 52 (72 after the header offset) with shift 4, so the mask is 0x80 >> 4
            // = 0x08.
            int shift = (y * sampleLine + x) % 8;
            int index = (y * sampleLine + x) / 8;
            index += this.index;

            // The column test keeps a column past the row width from reading a cell of the next
            // row; points out of range read as false.
            if (x < 0 || x >= sampleLine || index < 0 || index >= byteList.Length)
                return false;

            return (byteList[index] & (0x80 >> shift)) > 0;
        }

        public void UpdateRect(UnityEngine.Vector3 _point, float _width, float _height, bool block)
        {
            float startX = _point.x - _width / 2f;
            float startZ = _point.z - _height / 2f;

            // One cell width in world units, so the loops touch each cell under the rectangle.
            // Width 2 with sampleUnit 4 steps by 0.25, about 8 columns.
            float sample = 1f / sampleUnit;

            for (float i = 0; i < _height; i += sample)
            {
                float z = startZ + i;

                for (float j = 0; j < _width; j += sample)
                {
                    float x = startX + j;

                    var point = new UnityEngine.Vector3(x, 0f, z);

                    UpdateValue(point, block);
                }
            }
        }

        public void UpdateValue(UnityEngine.Vector3 _point, bool block)
        {
            if (byteList == null) return;

            int x = (int)((-_point.x + center.x) * sampleUnit);
            int y = (int)((-_point.z + center.y) * sampleUnit);

            int shift = (y * sampleLine + x) % 8;
            int index = (y * sampleLine + x) / 8;
            index += this.index;

            if (x < 0 || x >= sampleLine || index < 0 || index >= byteList.Length) return;

            var value = byteList[index];

            // Passing block == false sets the bit, so GetValue then returns true there; block ==
            // true clears it. Only the in-memory byteList changes.
            if (block == false)
            {
                value = (byte)(value | (0x80 >> shift));
            }
            else
            {
                value = (byte)(value & ~(0x80 >> shift));
            }

            byteList[index] = Convert.ToByte(value);
        }
    }
    public struct Coord
    {
        public readonly static Coord zero = new Coord(0, 0);

        public int x;
        public int z;

        public Coord(int _x, int _z)
        {
            x = _x;
            z = _z;
        }

        /// <summary>
        /// Floor division keeps negative positions in the lower cell: x = -0.5 with size 1 gives
        /// -1, not 0.
        /// </summary>
        public Coord(UnityEngine.Vector3 _v, float _size)
            : this(UnityEngine.Mathf.FloorToInt(_v.x / (float)_size), UnityEngine.Mathf.FloorToInt(_v.z / (float)_size))
        {
        }

        /// <summary>
        /// True when both offsets lie within plus or minus _around inclusive, so _around = 1
        /// accepts the 3x3 block centered on _a.
        /// </summary>
        public bool IsInAround(Coord _a, int _around)
        {
            var dx = x - _a.x;
            var dz = z - _a.z;

            if (dx < -_around || dx > _around) return false;
            if (dz < -_around || dz > _around) return false;

            return true;
        }

        public UnityEngine.Vector3 ToVector3()
        {
            return new UnityEngine.Vector3(x, 0, z);
        }

        public override string ToString()
        {
            return string.Format("({0}, {1})", x, z);
        }
    }
    public struct Iterator_XZ : IIterator
    {
        int i;
        int length;
        Coord start;
        Map map;
        Coord _value;
        Coord _temp;

        public Coord Value { get { return _value; } }

        /// <summary>
        /// _index is the ring radius and length the steps per side. Value starts at the lower-left
        /// corner, and the last Next returns to it. map stays null here, so Next skips the
        /// TowerArea query.
        /// </summary>
        public Iterator_XZ(Coord _start, int _index)
        {
            i = 0;

            length = _index * 2;

            start = _start;

            map = null;

            _value = _index > 0
                   ? new Coord(start.x - _index, start.z - _index)
                   : start;

            _temp = _value;
        }

        public void Init(Coord _start, int _index, Map _map)
        {
            i = 0;

            length = _index * 2;

            start = _start;

            map = _map;

            _value = _index > 0
                   ? new Coord(start.x - _index, start.z - _index)
                   : start;

            _temp = _value;
        }

        /// <summary>
        /// Radius 0 yields start once. Otherwise i / length picks the side: sides 0 and 1 step +1,
        /// sides 2 and 3 step -1, even sides move x and odd sides move z. Radius 1 around (0,0)
        /// yields (0,-1), (1,-1), (1,0), (1,1), (0,1), (-1,1), (-1,0), (-1,-1), then false.
        /// </summary>
        public bool Next()
        {
            if (length == 0)
            {
                if (i == 0)
                {
                    i = i + 1;
                    return true;
                }
            }
            else if (i < length * 4)
            {
                var sign = i / length / 2 == 0 ? 1 : -1;

                // _temp holds the true ring position, so pulling _value onto the start row never
                // carries into the next step.
                if (map != null)
                {
                    if (i / length % 2 == 0)
                    {
                        _temp.x += sign;
                    }
                    else
                    {
                        _temp.z += sign;
                    }

                    // The query point is this column on the start row. If TowerArea reports true
                    // there, fixZ is zeroed and Value keeps the ring's Z; otherwise Value.z
                    // becomes start.z.
                    int fixZ = _temp.z - start.z;
                    var point = new UnityEngine.Vector3(_temp.x, 0f, _temp.z - fixZ);

                    if (map.TowerArea.GetValue(point))
                    {
                        fixZ = 0;
                    }

                    _value.x = _temp.x;
                    _value.z = _temp.z - fixZ;
                }
                else
                {
                    if (i / length % 2 == 0)
                    {
                        _value.x += sign;
                    }
                    else
                    {
                        _value.z += sign;
                    }
                }

                i = i + 1;
                return true;
            }

            return false;
        }
    }
}
