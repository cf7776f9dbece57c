using UnityEngine;

namespace RenneVio.Patterns
{
    /// <summary>
    /// 씬에 있는 오브젝트를 찾아 쓰는 싱글톤 (없을 때만 새로 만듬)
    /// </summary>
    public class Singleton<T> : MonoBehaviour where T : MonoBehaviour
    {
        private static T _instance;

        public static T Instance
        {
            get
            {
                // 파괴된 오브젝트도 null 로 취급 (Unity null)
                if (_instance == null)
                {
                    _instance = FindObjectOfType<T>();
                    if (_instance == null)
                    {
                        _instance = new GameObject(typeof(T).Name).AddComponent<T>();
                    }
                }

                return _instance;
            }
        }
    }
}
