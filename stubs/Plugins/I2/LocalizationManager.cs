// Stand-in for I2 Localization's LocalizationManager: translations are the English terms of Resources/I2/English.json (null for an unknown term).
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

namespace I2.Loc
{
    public static class LocalizationManager
    {
        private static Dictionary<string, string> _terms;

        public static string GetTranslation(string Term)
        {
            _terms ??= JsonConvert.DeserializeObject<Dictionary<string, string>>(Resources.Load<TextAsset>("I2/English").text);
            return Term != null && _terms.TryGetValue(Term, out var text) ? text : null;
        }
    }
}
