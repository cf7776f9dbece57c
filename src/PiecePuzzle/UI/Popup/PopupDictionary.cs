/*
 * Serializable map from popup type to its popup.
 */
using System;
using PiecePuzzle.Structs;

namespace PiecePuzzle.UI.Popup
{
    [Serializable]
    public class PopupDictionary : SerializableDictionary<PopupType, PopupBase>
    {
    }
}
