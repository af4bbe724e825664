/*
 * One answer choice for a quiz question, edited through the JSON editor: the answer text, optional
 * feedback text and whether it is correct.
 */
using Pelberia.Common.JsonEditor;

namespace Pelberia.Common.Procedures
{
[ChildSelect(nameof(QuizAnswer.AnswerID), ChildSelectMode.OnlyNew)]
public class QuizAnswer
{
    [InputFieldStyle("Enter an answer to the question")]
    [UnityEngine.Tooltip("Text shown to the user as a possible answer choice")]
    public string AnswerID;

    [InputFieldStyle("(Optional) Feedback for the answer above")]
    [UnityEngine.Tooltip("Optional text displayed to the user, after making their choice.\nDescribe why this choice is wrong or why it is right")]
    public string FeedbackID;

    /// <summary>
    /// Defaults to false, so a new answer counts as incorrect until toggled.
    /// </summary>
    [UnityEngine.Tooltip("Marks the answer as correct or incorrect. Click to toggle between them")]
    public bool Correct;
}
}
