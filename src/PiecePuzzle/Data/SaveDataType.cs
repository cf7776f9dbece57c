/*
 * Identifies which save data is meant: UserInfo or AdInfo.
 */
namespace PiecePuzzle.Data
{
    public enum SaveDataType
    {
        UserInfo,
        AdInfo
    }
}
