/*
 * Asset holding the color dictionaries for grids, groups and stages, created from the PiecePuzzle
 * asset menu.
 */
using UnityEngine;
using PiecePuzzle.Structs;
using RenneVio.Sdb;

namespace PiecePuzzle.Sdb
{
    [CreateAssetMenu(fileName = "ColorSetting", menuName = "PiecePuzzle/ColorSetting", order = 1)]
    public class ColorSetting : ScriptableObject
    {
        public GridColorDictionary gridColorDic;
        public GroupColorDictionary groupColorDic;
        public StageColorDictionary stageColorDic;
    }
}
