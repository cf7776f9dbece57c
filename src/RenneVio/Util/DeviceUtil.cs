using UnityEngine;

namespace RenneVio.Util
{
    /// <summary>
    /// 해상도 관련 계산 (CanvasScaler 의 Match Width Or Height 모드 기준)
    /// </summary>
    public static class DeviceUtil
    {
        private static readonly Vector2 ReferenceResolution = new Vector2(1080, 1920);

        /// <summary>
        /// 기준 해상도의 가로가 모두 보이는 카메라 크기 (1 유닛 = 기준 해상도 1 픽셀)
        /// </summary>
        public static float GetOrthgraphicSize(Vector2 referenceResolution)
        {
            float refAspect = referenceResolution.x / referenceResolution.y;
            float screenAspect = (float)Screen.width / Screen.height;

            // 기준보다 긴 화면이면 세로를 늘림
            if (screenAspect < refAspect)
            {
                return referenceResolution.x / screenAspect * 0.5f;
            }

            return referenceResolution.y * 0.5f;
        }

        /// <summary>
        /// 기준보다 넓은 화면은 세로(1), 긴 화면은 가로(0)에 맞춤
        /// </summary>
        public static float GetScaleMatch()
        {
            float refAspect = ReferenceResolution.x / ReferenceResolution.y;
            float screenAspect = (float)Screen.width / Screen.height;
            return screenAspect >= refAspect ? 1f : 0f;
        }

        /// <summary>
        /// 캔버스 1 유닛당 화면 픽셀 수 (CanvasScaler.scaleFactor)
        /// </summary>
        public static float GetCanvasScale(Vector2 referenceResolution)
        {
            return GetScaleFactor(referenceResolution, GetScaleMatch());
        }

        /// <summary>
        /// 캔버스 크기 (캔버스 유닛), match 가 음수면 GetScaleMatch 사용
        /// </summary>
        public static Vector2 GetResolutionCanvasSize(Vector2 referenceResolution, float match = -1f)
        {
            float scale = GetScaleFactor(referenceResolution, match < 0f ? GetScaleMatch() : match);
            return new Vector2(Screen.width / scale, Screen.height / scale);
        }

        private static float GetScaleFactor(Vector2 referenceResolution, float match)
        {
            // CanvasScaler 와 같음: 2^Lerp(log2(가로 비율), log2(세로 비율), match)
            float widthRatio = Screen.width / referenceResolution.x;
            float heightRatio = Screen.height / referenceResolution.y;
            return Mathf.Pow(widthRatio, 1f - match) * Mathf.Pow(heightRatio, match);
        }
    }
}
