/*
 * The row helper finds named Text and Image children of a list item. The button component, on its
 * first click, saves itself through DHSharing and loads the CharacterBuilder scene asynchronously.
 */
namespace Dollhouse.Core
{
	using UnityEngine;
	using UnityEngine.UI;
	using UnityEngine.SceneManagement;

	internal class CharListItem
	{
		public Transform t;
		public Text name;
		public Text gender;
		public Text age;
		public Text origin;

		public Image skin;
		public Image hair;
		public Image lips;

		public CharListItem(Transform _t)
		{
			t = _t;
			name = t.Find("Name").GetComponent<Text>();
			gender = t.Find("Gender").GetComponent<Text>();
			age = t.Find("Age").GetComponent<Text>();
			origin = t.Find("Origin").GetComponent<Text>();
			skin = t.Find("Skin").GetComponent<Image>();
			hair = t.Find("Hair").GetComponent<Image>();
			lips = t.Find("Lips").GetComponent<Image>();
		}
	}

	/// <summary>
	/// Requires button
	/// </summary>
	[RequireComponent(typeof(Button))]
	[FastSerializer.IgnoreFastSerialize]
	public class DHGoToCharacterBuilder : DHMonoBehaviour
	{
		private Button button;
		private AsyncOperation loading;

		private void Awake()
		{
			if (this.Fill(ref this.button))
			{
				this.button.onClick.AddListener(this.Clicked);
			}
		}

		private void Clicked()
		{
			if (this.button != null)
			{
				// Removing the listener first means further clicks while the scene loads cannot
				// start another load.
				this.button.onClick.RemoveListener(this.Clicked);
			}
			DHSharing.Instance.Save(this);
			this.loading = SceneManager.LoadSceneAsync("CharacterBuilder");
			// The null check covers LoadSceneAsync returning null when the scene cannot be loaded.
			if (this.loading != null) this.loading.allowSceneActivation = true;
			else Debug.LogError("Scene not found", this);
		}
	}
}
