/*
 * Routes main-menu button messages to the game singletons. Practice and single-player slide the
 * GUI out over one second and hand GameManager's current game group to GUIMainConfig.
 * Configuration and main menu play the camera rotator's "MainMenu_MainFrom" clip forward or
 * backward, play an optional sound, copy the nickname between the player data and the nickname
 * field, and ask GUIManager to switch state. The camera animation is looked up once and cached.
 */
using UnityEngine;

/// <summary>
/// Helper class that implements most of the GUI actions
/// in a single place. These methods should be called by
/// UIButton.SendMessage().
/// </summary>
public class GUIActions : MonoBehaviour
{
    public AudioSource switchScreenSound;

    /// <summary>
    /// Filled on the first PlayMainScreenAnimation call. If the lookup fails it stays null, and the
    /// lookup is retried on the next call.
    /// </summary>
    private Animation cameraRotator;
    private static readonly LoggingFacade log = new LoggingFacade(typeof(GUIActions));

    #region MainMenu

    public void EnterTutorials()
    {
        QualitySettings.currentLevel++;
        Debug.Log("EnterTutorials() Not implemented, yet.");
    }

    public void EnterMultiplayer()
    {
        QualitySettings.currentLevel--;
        Debug.Log("EnterTutorials() Not implemented, yet.");
    }

    public void EnterPractice()
    {
        GUIManager.Instance.MoveGUIOut(1f);
        GUIMainConfig.Instance.StartPracticeGame(GameManager.Instance.CurrentGameGroup);
    }

	public void StartSinglePlayerGame()
	{
        GUIManager.Instance.MoveGUIOut(1f);
        GUIMainConfig.Instance.StartSinglePlayerGame(GameManager.Instance.CurrentGameGroup);
	}

    public void EnterConfiguration()
    {
        this.KeyboardAutorotate = true;
        this.PlayMainScreenAnimation(1.0f);
        PlaySwitchScreenSound();
        // Preloads the field with the stored name so the startup panel shows it; EnterMainMenu
        // copies the edited text back into the player data.
        GUIManager.Instance.panel1TextFieldNickname.Text = GameManager.Instance.PlayerSelfData.PlayerName;
        GUIManager.Instance.SwitchGuiState(GUIManager.GuiState.StartupPanels);
    }

    // <summary>
    // Enters the main menu.
    // </summary>
    public void EnterMainMenu()
    {
        this.KeyboardAutorotate = true;
        this.PlayMainScreenAnimation(-1.0f);
        PlaySwitchScreenSound();
        GameManager.Instance.PlayerSelfData.PlayerName = GUIManager.Instance.panel1TextFieldNickname.Text;
        GUIManager.Instance.SwitchGuiState(GUIManager.GuiState.MainMenu);
    }

    #endregion

    #region Helpers

    private void PlayMainScreenAnimation(float speed)
    {
        if (this.cameraRotator == null)
        {
            try
            {
                // GameObject.Find returns null when no object has this name, so reading animation
                // throws and lands in the catch below.
                this.cameraRotator = GameObject.Find("CameraRotator").animation;
            }
            catch
            {
                log.Warn("Wasn't able to find CameraRotator");
            }
        }

        if (this.cameraRotator != null)
        {
            AnimationState animationState = this.cameraRotator["MainMenu_MainFrom"];
            animationState.speed = speed;
            // Forward play starts at 0 and backward play starts at the clip end. EnterMainMenu's
            // speed of -1 therefore runs the clip from its length back to 0, undoing
            // EnterConfiguration's move.
            animationState.time = speed > 0 ? 0 : animationState.length;
            this.cameraRotator.Play(animationState.name);
        }
    }

    private void PlaySwitchScreenSound()
    {
        if (this.switchScreenSound != null)
        {
            this.switchScreenSound.Play();
        }
    }

    /// <summary>
    /// Sets the keyboard autorotation. Used to disable the Autorotation
    /// when a keyboard is visible.
    /// </summary>
    /// <value>
    /// <c>true</c> to enable autorotation; otherwise, <c>false</c>.
    /// </value>
    public bool KeyboardAutorotate
    {
        set
        {
        }
    }

    #endregion
}
