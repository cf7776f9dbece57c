using UnityEngine;

namespace PiecePuzzle.UI
{
    public class CollectionButton : MonoBehaviour
    {
        [SerializeField] private GameObject _notiObject = null;

        // 새로 얻은 컬렉션이 있을 때 알림 표시
        public void SetNoti(bool isNoti)
        {
            _notiObject.SetActive(isNoti);
        }
    }
}
