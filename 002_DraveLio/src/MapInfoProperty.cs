/*
 * Holds one map's settings row, which IProperty<int> lookups find by MAP_NUM through GetKey.
 */
using UnityEngine;

public class MapInfoProperty : IProperty<int> 
{
    public int MAP_NUM;
    public float WIDTH;
    public float HEIGHT;
    public string THEME;
    public string BGM_THEME;
    public string MINIMAP_RESOURCE;
    public int THEME_NUM;
    public int VERSION;
    public int AR_GRID_NUM;
    public int GetKey() { return MAP_NUM; } 
}
