/*
 * Appends each message as a new line to the controller's logger text.
 */
using UnityEngine;
using UnityEngine.UI;
using Mew.Localization;

public class BLogger {
    public static void log (string str)
    {
        Text label = GameController.Instance.loggerField;
        label.text = label.text + "\n" + str;
    }
}
