using UnityEngine;

namespace RenneVio.Attribute
{
    /// <summary>
    /// 인스펙터에서 읽기 전용으로 보이게 함 (드로어는 에디터 쪽)
    /// </summary>
    public class ReadOnlyAttribute : PropertyAttribute
    {
    }
}
