/*
 * Copies sourceText's string into targetText on Awake, and again in any later frame where the two
 * differ.
 */
using UnityEngine;
using UnityEngine.UI;

public class TextClone : MonoBehaviour
{
    public Text sourceText;
    public Text targetText;

    void Awake()
    {
        targetText.text = sourceText.text;
    }

    void Update()
    {
        // The assignment runs only when the strings differ.
        if (targetText.text != sourceText.text)
        {
            targetText.text = sourceText.text;
        }
    }
}
