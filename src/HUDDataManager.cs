/*
 * Keeps the HUD texts in step with GameManager by subscribing to its six events while enabled and
 * unsubscribing when disabled, and spawns colored popup texts for combo results and other
 * messages.
 */
using TMPro;
using UnityEngine;

public class HUDDataManager : MonoBehaviour
{
    public GameManager gameManager;
    public TextMeshProUGUI scoreText;
    public TextMeshProUGUI comboDistanceText;
    public TextMeshProUGUI comboMultiplierText;
    public GameObject popupMessageTextPrefab;

    /// <summary>
    /// Texts start at 0 before subscribing, since the events only report later changes.
    /// </summary>
    private void OnEnable() {
        SetScoreText(0);
        SetComboDistanceText(0);
        SetComboMultiplierText(0);

        gameManager.OnScoreChange += SetScoreText;
        gameManager.OnComboDistanceChange += SetComboDistanceText;
        gameManager.OnComboMultiplierChange += SetComboMultiplierText;
        gameManager.OnCashInCombo += OnCashInCombo;
        gameManager.OnLoseCombo += OnLoseCombo;
        gameManager.OnLoseHalfCombo += OnLoseHalfCombo;
    }

    /// <summary>
    /// Unsubscribing with the same methods stops a disabled HUD from being called by the manager's
    /// events.
    /// </summary>
    private void OnDisable() {
        gameManager.OnScoreChange -= SetScoreText;
        gameManager.OnComboDistanceChange -= SetComboDistanceText;
        gameManager.OnComboMultiplierChange -= SetComboMultiplierText;
        gameManager.OnCashInCombo -= OnCashInCombo;
        gameManager.OnLoseCombo -= OnLoseCombo;
        gameManager.OnLoseHalfCombo -= OnLoseHalfCombo;
    }

    void OnCashInCombo(int score) {
        DisplayPopupMessage("CASHED +" + score, new Color(0.5f, 1f, 0.5f, 1f));
    }

    void OnLoseCombo(int score) {
        DisplayPopupMessage("FAILED -" + score, new Color(1f, 0.5f, 0.5f, 1f));
    }

    void OnLoseHalfCombo(int score) {
        // The halved amount is not shown; only a fixed message appears.
        DisplayPopupMessage("COMBO HALVED", new Color(0.75f, 0.75f, 0.5f, 1f));
    }

    public void DisplayPopupMessage(string text, Color color) {
        GameObject popup = Instantiate(popupMessageTextPrefab, transform);
        popup.GetComponent<TextMeshProUGUI>().SetText(text);
        popup.GetComponent<TextMeshProUGUI>().color = color;
        // text.Length / 10 is integer division, so a 25-character text stays for 3 + 2 = 5 seconds
        // and anything shorter than 10 characters for 3.
        popup.GetComponent<TextFader>().lifespan = 3f + text.Length / 10;
    }

    void SetScoreText(int score) {
        scoreText.SetText("SCORE: " + score);
    }

    void SetComboDistanceText(int distance) {
        // Concatenating with an empty string turns the int into its text.
        comboDistanceText.SetText("" + distance);
    }

    void SetComboMultiplierText(int multiplier) {
        comboMultiplierText.SetText("" + multiplier);
    }
}
