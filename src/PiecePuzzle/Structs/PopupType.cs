/*
 * Names ten popups; Collection is zero and the rest follow in order.
 */
namespace PiecePuzzle.Structs
{
    public enum PopupType
    {
        Collection, GetNewCollection, CollectionDetailPopup, CollectionCompletePopup, ShopPopup, SettingPopup,
        LoadingPopup, HintInfoPopup, StageClearPopup, ShopLackPopup
    }
}
