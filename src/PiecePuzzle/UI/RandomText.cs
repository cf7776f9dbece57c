/*
 * Puts a text chosen from a serialized list into the attached Text via GetRandom; Awake must run
 * before ShowRandomText.
 */
using UnityEngine;
using UnityEngine.UI;
using RenneVio.Extensions.CSharp;

namespace PiecePuzzle.UI
{
	[RequireComponent(typeof(Text))]
	public class RandomText : MonoBehaviour
	{
		[SerializeField] private string[] _randomText = null;
		private Text _text;
		private void Awake()
		{
			_text = GetComponent<Text>();
		}

		public void ShowRandomText()
		{
			_text.text = _randomText.GetRandom();
		}
	}
}
