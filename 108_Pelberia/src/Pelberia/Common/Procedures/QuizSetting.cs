/*
 * Quiz options shown in the JSON editor. Each is a nullable bool, so null stays distinct from an
 * explicit true or false, and BoolDefaults labels the choices True and False.
 */
using Pelberia.Common.JsonEditor;

namespace Pelberia.Common.Procedures
{
public class QuizSetting
{
    [UnityEngine.Tooltip("Users will hear a sound, signaling right or wrong answer")]
    [BoolDefaults(false, false, "True", "False")]
    [DisplayTitle("Sound for right and wrong")]
    public bool? PlayCorrectAndWrongSounds;

    [UnityEngine.Tooltip("Answers will always be randomly ordered")]
    [BoolDefaults(false, false, "True", "False")]
    public bool? AlwaysShuffleAnswers;

    [UnityEngine.Tooltip("Show the feedback panel after you answer a question")]
    [BoolDefaults(false, false, "True", "False")]
    [DisplayTitle("Feedback after answering")]
    public bool? ShowCorrectAnswers;
}
}
