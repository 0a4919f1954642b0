using UnityEngine;

// Shows a dialog line after line (the localized text of its key), Fire1 goes to the next line
public class DialogPlayer : MonoBehaviour
{
	public Texture2D backgroundTex;

	private string key = string.Empty;
	private string[] lines = new string[0];
	private int currentLine;
	private bool playing;
	// the Fire1 press that started the dialog does not pass its first line
	private int startFrame;

	public void Play(string key)
	{
		Play(key, false);
	}

	// pause: the game time stops while the dialog is shown
	public void Play(string key, bool pause)
	{
		this.key = key;
		lines = MasterManager.Get().globalLocalization.GetLine(key).Split('\n');
		currentLine = 0;
		playing = true;
		startFrame = Time.frameCount;
		GameManager.SetDialogInGameState(pause);
	}

	public bool IsPlaying()
	{
		return playing;
	}

	void Update()
	{
		if (!playing || GameManager.GetGameState() != GameManager.GameState.Game || Time.frameCount == startFrame)
		{
			return;
		}

		if (MasterManager.input.GetButtonDown("Fire1"))
		{
			currentLine++;
			if (currentLine >= lines.Length)
			{
				playing = false;
				SaveData.dialogs[key] = "Said";
				GameManager.SetPlayInGameState();
			}
		}
	}

	void OnGUI()
	{
		if (!playing || GameManager.GetGameState() != GameManager.GameState.Game)
		{
			return;
		}

		int w = Screen.width;
		int h = Screen.height;

		GUI.skin = MasterManager.Get().skin;
		GUI.depth = 5;
		float fontFactor = MasterManager.fontFactor * h;
		GUI.skin.label.fontSize = (int)(32 * fontFactor);
		GUI.skin.label.normal.textColor = Color.white;

		// a box at the bottom of the screen, above the cutscene stripes
		Rect box = new Rect(0.15f * w, h - StripesManager.stripeLengthFactor * h - 0.01f * w - 0.2f * h, 0.7f * w, 0.2f * h);
		GUI.DrawTexture(box, backgroundTex);

		GUI.skin.label.alignment = TextAnchor.UpperLeft;
		Utils.OutlinedLabel(new Rect(box.x + 0.02f * w, box.y + 0.01f * w, box.width - 0.04f * w, box.height - 0.02f * w), lines[currentLine]);
	}
}
