/*
 * Lets the player pick a three-letter name for a high-score entry and saves it with the round's
 * stats. OnEnable fills the letters from the previous username and selects the first one. While a
 * gamepad drives the UI, Update steps the selected letter through A to Z and makes it blink.
 * Submit ranks the new score into the saved table for the current city and mode and stores both
 * the name and the table, then Back reopens the calling menu and destroys this object.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class PlayerNameInput : MonoBehaviour
{
    internal GameObject CallerMenu;
    public Text Letter1;
    public Text Letter2;
    public Text Letter3;
    private Color parentColor;
    private Color childColor;
    private bool released = true;
    public float blinkSpeed = 2;

    private CustomInputModule customInputModule
    {
        get
        {
            if (EventSystem.current != null && EventSystem.current.currentInputModule is CustomInputModule)
            {
                return (CustomInputModule)EventSystem.current.currentInputModule;
            }
            else
                return null;
        }
    }

    /// <summary>
    /// Expects the stored previous username to have at least three characters, one per letter.
    /// </summary>
    private void OnEnable()
    {
        string previousUser = HighScores.LoadPreviousUsername();
        Letter1.text = previousUser[0].ToString();
        Letter2.text = previousUser[1].ToString();
        Letter3.text = previousUser[2].ToString();

        parentColor = Letter1.color;
        // Index 1 skips Letter1's own Text, which GetComponentsInChildren lists first, so this is
        // the colour of the first Text beneath it. ClearColour and the blink reuse both colours
        // for all three letters.
        childColor = Letter1.GetComponentsInChildren<Text>()[1].color;

        if (customInputModule != null)
        {
            customInputModule.SetSelected(Letter1.GetComponent<Selectable>());
        }
    }

    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
        // The gamepad-selected letter is edited and blinked only while the mouse is idle; moving
        // the mouse just restores the normal colours.
        if (!customInputModule.MouseMoved)
        {
            Text textToModifyParent = customInputModule.SelectedByGamepad.GetComponent<Text>();
            Text textToModifyChild = textToModifyParent.GetComponentsInChildren<Text>()[1];
            // Move the letters up and down with some char manipulation
            if (Input.GetAxis("Vertical") > 0 && released)
            {
                // released blocks repeats, so holding the stick changes the letter only once. It
                // is set again only when the axis reads exactly zero.
                released = false;
                // Pushing up moves back towards A, e.g. C becomes B. At A the result falls below
                // the check, so the letter stays.
                char increment = (char)(textToModifyParent.text[0] - 1);
                // A is the min
                if (increment >= 'A')
                {
                    textToModifyParent.text = increment.ToString();
                }
            }
            else if (Input.GetAxis("Vertical") < 0 && released)
            {
                released = false;
                char decrement = (char)(textToModifyParent.text[0] + 1);
                // Z is the max
                if (decrement <= 'Z')
                {
                    textToModifyParent.text = decrement.ToString();
                }
            }
            else if (Input.GetAxis("Vertical") == 0)
            {
                released = true;
            }
            // Clear the colour so new letter gets the blinking
            ClearColour();
            // Parent colour
            Color tempColor = parentColor;
            // PingPong swings alpha between 0 and 1. With blinkSpeed 2, a full fade out and back
            // takes one second.
            tempColor.a = Mathf.PingPong(Time.time * blinkSpeed, 1);
            textToModifyParent.color = tempColor;
            // Child colour
            tempColor = childColor;
            tempColor.a = Mathf.PingPong(Time.time * blinkSpeed, 1);
            textToModifyChild.color = tempColor;
        }
        else
        {
            ClearColour();
        }
        // Check for enter
        if (Input.GetButtonDown("Submit"))
        {
            Submit();
        }
    }

    private void ClearColour()
    {
        // Clear the colour of all texts
        // Set parent colour
        Letter1.color = parentColor;
        Letter2.color = parentColor;
        Letter3.color = parentColor;
        // Set child colour
        Letter1.GetComponentsInChildren<Text>()[1].color = childColor;
        Letter2.GetComponentsInChildren<Text>()[1].color = childColor;
        Letter3.GetComponentsInChildren<Text>()[1].color = childColor;
    }

    public void Submit()
    {
        string Username = Letter1.text + Letter2.text + Letter3.text;
        Score newScore = new Score(Username, HighScores.GetCurrentCityName(), HighScores.GetCurrentGameMode(),
               GameSettings.Instance.Score,
               GameSettings.Instance.statOverrides,
               GameSettings.Instance.statKills,
               GameSettings.Instance.statVehiclesDestroyed,
               GameSettings.Instance.statBuildingsDestroyed,
               GameSettings.Instance.statSpecialsDestroyed, 
               GameSettings.Instance.statBestCombo,
               GameSettings.Instance.statBestEntityName,
               GameSettings.Instance.statBestEntityScore,
               GameSettings.Instance.TimeLeftInSeconds, 
               MainGameUI.Instance.startPopulation);

        HighScores currentSavedHighScores = HighScores.LoadFromPlayerPrefs(HighScores.GetCurrentCityName(), HighScores.GetCurrentGameMode());
        // Now need to find the correct position for the current high score, if there is one
        bool foundInsertionIndex = false;
        // Starts at -1 because the loop increments before testing, so the first entry is index 0.
        int insertionIndex = -1;
        // Finds the first saved entry with a strictly lower score, e.g. a new 600 against 900,
        // 500, 200 stops at index 1. On a tie, the new score goes after the equal ones.
        foreach (Score sc in currentSavedHighScores.Scores)
        {
            insertionIndex++;
            if (sc.ScoreValue < newScore.ScoreValue)
            {
                foundInsertionIndex = true;
                break;
            }
        }
        // If we found an index or the list has less than 10 items, insert the new score
        if (foundInsertionIndex || currentSavedHighScores.Scores.Count < 10)
        {
            // When no lower score exists, this point is reached only with fewer than ten saved
            // entries, so the score is appended at the end.
            if (!foundInsertionIndex)
            {
                // Lower than every saved score, so it goes at the end
                insertionIndex = currentSavedHighScores.Scores.Count;
            }
            currentSavedHighScores.InsertScore(insertionIndex, newScore);
        }
        // The name is remembered even when the score did not make the table.
        HighScores.SavePreviousUsername(Username);
        // Save new highscores
        currentSavedHighScores.SaveToPlayerPrefs();

        Back();
    }

    public void Back()
    {
        if (CallerMenu != null)
        {
            CallerMenu.SetActive(true);
        }
        Destroy(this.gameObject);
    }
    
}
