/*
 * Displays one quiz question with its answers and moves it through its phases from QuizState
 * snapshots. Setup builds the answer rows and restores the saved answer order. It then either
 * waits for voice guidance to finish and reads the question aloud before enabling the answers, or
 * shows the state directly. Clicks are forwarded to the QuizOperationHandler, which later calls
 * ReflectState with the new and previous states. On leaving Asking, the window sorts answers into
 * correct, wrong and missing lists, plays a sound, registers the result with the player, and sends
 * it to the LMS manager. One AudioSource and one cancellation source are shared, so starting a
 * clip stops the previous one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Pelberia.Common.Procedures;
using Pelberia.Common.Setup;
using TMPro;
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.Serialization;
using UnityEngine.UI;
using UnityEngine.XR.ARSubsystems;
using BelvoTo.Common;
using Debug = UnityEngine.Debug;

namespace Pelberia.Common.Procedures
{
  public class QuestionWindow : MonoBehaviour
  {
    [Header("Main UI")]
    [SerializeField] private TMP_Text _questionHeadline;
    [SerializeField] private TMP_Text _questionText;
    [SerializeField] private RectTransform _answerParent;
    [SerializeField] private AnswerUI _answerUIPrefab;
    [SerializeField] private Button _confirmButton;

    [Header("Feedback")]
    [SerializeField] private RectTransform _ghostBackOverlay;
    [SerializeField] private RectTransform _feedbackOverlay;
    [FormerlySerializedAs("_yourSelectionParent")]
    [SerializeField] private RectTransform _yourCorrectSelectionParent;
    [SerializeField] private RectTransform _yourWrongSelectionParent;
    [FormerlySerializedAs("_correctSelectionParent")]
    [SerializeField] private RectTransform _missingSelectionParent;
    [SerializeField] private TMP_Text _missingTitleText;
    [SerializeField] private RectTransform _feedbackTextParent;
    [SerializeField] private TMP_Text _feedbackText;
    [SerializeField] private Button _completeButton;

    [Header("Feedback Max size of viewport trick")]
    [SerializeField] private float _viewportMaxHeight = 1000;
    [SerializeField] private VerticalLayoutGroup _viewportLayoutGroup;
    [SerializeField] private RectTransform _viewportContent;

    [SerializeField] private AudioClip QuizCorrectSound;
    [SerializeField] private AudioClip QuizWrongSound;

    [SerializeField] private Transform PlacementHandle;

    /// <summary>
    /// World-space offset from the window's origin to its placement handle.
    /// </summary>
    public Vector3 PlacementOffset => PlacementHandle.position - transform.position;

    /// <summary>
    /// Maps each quiz answer to its row in the main list. UpdateTexts reuses these rows instead of
    /// rebuilding them.
    /// </summary>
    private Dictionary<QuizAnswer, AnswerUI> _answers = new();

    private ProcedurePlayer _player;
    private LocalizedLoader _localizedLoader;
    private QuizOperationHandler _quizOperationHandler;
    private QuizOperation _quiz;
    private QuizState _state;
    private CanvasGroup _answerGroup;

    /// <summary>
    /// Separate row sets for the three feedback panels, each kept in step with its list by
    /// UpdateTexts.
    /// </summary>
    private Dictionary<QuizAnswer, AnswerUI> _yourCorrectAnswers = new();
    private Dictionary<QuizAnswer, AnswerUI> _yourWrongAnswers = new();
    private Dictionary<QuizAnswer, AnswerUI> _missingAnswers = new();

    /// <summary>
    /// May be null; feedback then falls back to playing sounds and showing answers.
    /// </summary>
    QuizSetting _setting;

    private CancellationTokenSource _playAudioCTS;
    private AudioSource _audioSource;
    private bool _isDestroyed;
    private BelvoTo.Common.LmsManager _lmsManager;
    /// <summary>
    /// Both flags are set from the same argument in DoPlayAudioClip. Only PlayAudioWithId passes
    /// true, so the fixed feedback sounds are never marked for destruction.
    /// </summary>
    private bool _audioClipCancelable;
    private bool _audioClipDestroyable;

    /// <summary>
    /// The added CanvasGroup starts invisible and non-interactable, so answers stay hidden until
    /// Setup or the question audio enables them.
    /// </summary>
    void Awake()
    {
      _confirmButton.onClick.AddListener(OnConfirmClicked);
      _completeButton.onClick.AddListener(OnCompleteClicked);

      _answerGroup = _answerParent.gameObject.AddComponent<CanvasGroup>();
      _answerGroup.alpha = 0f;
      _answerGroup.interactable = false;
      _lmsManager = CommonSetupScript.StaticReference.LmsManager;
    }

    /// <summary>
    /// Three cases. No state shows the answers read-only with confirm disabled. A state at or
    /// before Asking hides the answers until the question has been read. A later phase shows them
    /// and replays feedback through ReflectState with the same state as old and new. Because that
    /// old phase is not Asking, no sound or LMS message is repeated.
    /// </summary>
    public void Setup(QuizOperationHandler quizHandler, ProcedurePlayer player, QuizState state)
    {
      _quizOperationHandler = quizHandler;
      _quiz = quizHandler.Operation;
      _state = state;
      _player = player;
      _localizedLoader = player.LocalizedLoader;
      _setting = player.State.Procedure.Value.QuizSettings;

      _questionText.text = _localizedLoader.GetTextForPrefixedID(_quiz.QuestionID);
      if (_questionHeadline != null)
      {
        _questionHeadline.gameObject.SetActive(!string.IsNullOrWhiteSpace(_questionText.text));
      }

      UpdateTexts(_answers, _quiz.Answers, _answerParent, _quiz.IsMultiple() ? AnswerUI.AnswerMode.Multi : AnswerUI.AnswerMode.Single, 0);

      if (_state != null)
      {
        // LayoutIndices maps display position to answer index. For example, [2,0,1] puts answer 2
        // first, then answers 0 and 1.
        for (int wouldBeIndex = 0; wouldBeIndex < _state.LayoutIndices.Count; wouldBeIndex++)
        {
          int realIndex = _state.LayoutIndices[wouldBeIndex];
          _answers[_quiz.Answers[realIndex]].transform.SetSiblingIndex(wouldBeIndex);
        }
      }

      if (_state != null && _state.Phase <= QuizPhase.Asking)
      {
        _answerGroup.alpha = 0;
        _answerGroup.interactable = false;
        _confirmButton.interactable = false;
        PlayQuestionAfterGuidance();
      }
      else if (_state == null)
      {
        _answerGroup.alpha = 1;
        _answerGroup.interactable = false;
        _confirmButton.interactable = false;
      }
      else
      {
        _answerGroup.alpha = 1;
        _answerGroup.interactable = true;
        ReflectState(_state, _state);
      }
      Debug.Log("QuizWindow Setup");
    }

    /// <summary>
    /// Polls every 10 ms until voice guidance stops or the window is destroyed, then waits 200 ms
    /// more. Answers become interactable once the question audio ends, is stopped, or turns out to
    /// be absent.
    /// </summary>
    private async void PlayQuestionAfterGuidance()
    {
      if (_player.VoiceGuidancePlayer.IsPlayingOrLoading)
      {
        while (_player.VoiceGuidancePlayer.IsPlayingOrLoading && !_isDestroyed)
        {
            await Task.Delay(10);
        }

        if (!_isDestroyed)
        {
          await Task.Delay(200);
        }
      }
      
      // this == null uses Unity's check for a destroyed component; a phase past Asking means the
      // quiz has already moved on.
      if (this == null || _isDestroyed || _state.Phase > QuizPhase.Asking)
      {
        return;
      }

      // PlayAudioWithId either disposes this source or stores it as _playAudioCTS, where StopAudio
      // later cancels and disposes it.
      var tempCTS = new CancellationTokenSource();
      await PlayAudioWithId(_quiz.QuestionID, tempCTS);

      if (_isDestroyed)
      {
        return;
      }
      
      _answerGroup.alpha = 1;
      _answerGroup.interactable = true;
    }

    /// <summary>
    /// Creates rows for new answers, refreshes existing ones, orders them starting at
    /// siblingOffset, and destroys rows that are no longer listed. An offset of 1 keeps the
    /// parent's first child in front, so the first answer lands at sibling index 1.
    /// </summary>
    private void UpdateTexts(Dictionary<QuizAnswer, AnswerUI> currentAnswers, List<QuizAnswer> newAnswers, RectTransform answerParent, AnswerUI.AnswerMode mode, int siblingOffset)
    {
      var toDelete = currentAnswers.Keys.ToList();

      int siblingIndex = 0;
      foreach (var answer in newAnswers)
      {
        if (!currentAnswers.TryGetValue(answer, out var ui))
        {
          ui = Instantiate(_answerUIPrefab, answerParent);
          currentAnswers.Add(answer, ui);

          ui.Setup(answer, mode, this, _localizedLoader);
        }
        else
        {
          ui.UpdateTexts();
        } 
        ui.transform.SetSiblingIndex(siblingIndex + siblingOffset);
        siblingIndex++;

        toDelete.Remove(answer);
      }

      foreach (var deleteAnswer in toDelete)
      {
        if (currentAnswers.TryGetValue(deleteAnswer, out var toBeDestroyed))
        {
          Destroy(toBeDestroyed.gameObject);
          currentAnswers.Remove(deleteAnswer);
        }
      }
    }

    void OnConfirmClicked()
    {
      _quizOperationHandler.RequestConfirmedQuiz();
    }

    void OnCompleteClicked()
    {
      _quizOperationHandler.RequestCompleteQuiz();
    }

    public void RequestAnswerToggle(QuizAnswer answer, bool newValue)
    {
      _quizOperationHandler.RequestAnswerToggle(answer, newValue);
    }

    /// <summary>
    /// Activations are indexed like _quiz.Answers, and entries beyond the answer count are skipped.
    /// Confirm is enabled as soon as any answer is active.
    /// </summary>
    public void ReflectState(QuizState newState, QuizState oldState)
    {
      _state = newState;

      if (_state == null)
      {
        _answerGroup.alpha = 1;
        _answerGroup.interactable = false;
        _confirmButton.interactable = false;
        return;
      }

      for (int i = 0; i < newState.Activations.Count; i++)
      {
        if (i >= _quiz.Answers.Count)
        {
          // Safety check, the state is the problem.
          continue;
        }
        var answer = _quiz.Answers[i];

        var ui = _answers[answer];
        ui.UpdateState(newState.Activations[i]);
      }

      _confirmButton.interactable = newState.Activations.Any(b => b);

      switch (newState.Phase)
      {
        case QuizPhase.Confirmed:
          // Confirmed passes true to show the feedback panels; Completed passes false, which hides
          // them.
          ReflectFeedback(newState, oldState, true);
          break;
        case QuizPhase.Completed:
          ReflectFeedback(newState, oldState, false);
          break;
        default:
          _feedbackOverlay.gameObject.SetActive(false);
          _ghostBackOverlay.gameObject.SetActive(false);
          break;
      }
    }

    private void ReflectFeedback(QuizState state, QuizState oldState, bool updateUi)
    {
      var playSounds = _setting?.PlayCorrectAndWrongSounds ?? true;
      var showAnswers = (_setting?.ShowCorrectAnswers ?? true) && updateUi;

      // correct stays true only if every activation matches its answer's Correct flag.
      bool correct = true;
      var yourRightAnswers = new List<QuizAnswer>();
      var yourWrongAnswers = new List<QuizAnswer>();
      var correctButNotSelected = new List<QuizAnswer>();
      var additionalFeedback = new StringBuilder();
      var missingFeedback = new StringBuilder();

      for (var i = 0; i < state.Activations.Count; i++)
      {
        var answer = _quiz.Answers[i];
        if (state.Activations[i])
        {
          if (answer.Correct)
          {
            yourRightAnswers.Add(answer);
          }
          else
          {
            yourWrongAnswers.Add(answer);
          }
        }
        else
        {
          if (answer.Correct)
          {
            correctButNotSelected.Add(answer);
          }
        }

        // A wrong pick and a missed correct answer both make the whole question incorrect, and
        // either one adds that answer's feedback text.
        if (answer.Correct != state.Activations[i])
        {
          correct = false;
          PrettyAppend(missingFeedback, answer.FeedbackID);
        }
      }

      var correctFeedbackString = correct ? additionalFeedback.ToString() : null;

      if (showAnswers)
      {
        _feedbackOverlay.gameObject.SetActive(true);
        _ghostBackOverlay.gameObject.SetActive(true);
        if (yourRightAnswers.Count > 0)
        {
          _yourCorrectSelectionParent.gameObject.SetActive(true);
          UpdateTexts(_yourCorrectAnswers, yourRightAnswers, _yourCorrectSelectionParent, AnswerUI.AnswerMode.Correct, 1);
        }
        else
        {
          _yourCorrectSelectionParent.gameObject.SetActive(false);
        }

        if (yourWrongAnswers.Count > 0)
        {
          _yourWrongSelectionParent.gameObject.SetActive(true);
          UpdateTexts(_yourWrongAnswers, yourWrongAnswers, _yourWrongSelectionParent, AnswerUI.AnswerMode.Wrong, 1);
        }
        else
        {
          _yourWrongSelectionParent.gameObject.SetActive(false);
        }

        if (correctButNotSelected.Count > 0)
        {
          _missingSelectionParent.gameObject.SetActive(true);
          var isMulti = _quiz.IsMultiple();
          // A multi-choice quiz with two missing answers shows "Missing selections"; a
          // single-choice quiz always shows "Correct selection".
          _missingTitleText.text = isMulti ? "Missing selection" + (correctButNotSelected.Count > 1 ? "s" : "") : "Correct selection";
          UpdateTexts(_missingAnswers, correctButNotSelected, _missingSelectionParent, AnswerUI.AnswerMode.Missing, 2);
        }
        else
        {
          _missingSelectionParent.gameObject.SetActive(false);
        }

        if (string.IsNullOrWhiteSpace(correctFeedbackString))
        {
          _feedbackTextParent.gameObject.SetActive(false);
        }
        else
        {
          _feedbackTextParent.gameObject.SetActive(true);
          _feedbackText.text = correctFeedbackString;
        }

      }
      else
      {
        _feedbackOverlay.gameObject.SetActive(false);
        // The ghost overlay stays on even with the feedback hidden, so the main list remains
        // covered.
        _ghostBackOverlay.gameObject.SetActive(true);
      }

      // Sound, player registration and the LMS message happen only on the transition out of
      // Asking, so reflecting an already confirmed state does not repeat them.
      if (oldState != null && oldState.Phase == QuizPhase.Asking)
      {
        if (playSounds)
        {
          PlayAudioClip(correct ? QuizCorrectSound : QuizWrongSound, false);
        }

        // Selected answer texts are collected correct picks first, then wrong ones.
        var answers = new List<string>();
        foreach (var quizAnswer in yourRightAnswers)
        {
          answers.Add(_localizedLoader.GetTextForPrefixedID(quizAnswer.AnswerID));
        }
        foreach (var quizAnswer in yourWrongAnswers)
        {
          answers.Add(_localizedLoader.GetTextForPrefixedID(quizAnswer.AnswerID));
        }

        // Register the question and answer to the player
        _player.RegisterQuestionAnswer(_quiz, correct);

        var message = new LmsManager.ProcedureQuestionAnswer
        {
          QuestionId = _quiz.UID,
          QuestionText = _questionText.text,
          Correct = correct,
          Answers = answers
        };

        _lmsManager.SendQuestionAnswer(message);
      }

      // With answers hidden there is nothing to review, so Confirmed requests completion at once.
      if (state.Phase == QuizPhase.Confirmed && !showAnswers)
      {
        // Don't show answers, just complete instantly.
        OnCompleteClicked();
      }
    }

    /// <summary>
    /// Joins non-blank localized texts with newline separators and skips blank ones.
    /// </summary>
    private void PrettyAppend(StringBuilder textHolder, string textId)
    {
      var text = _localizedLoader.GetTextForPrefixedID(textId);
      if (string.IsNullOrWhiteSpace(text))
      {
        return;
      }

      if (textHolder.Length > 0)
      {
        textHolder.Append("\n");
      }

      textHolder.Append(text);
    }

    /// <summary>
    /// Bottom padding is zero when the content fits and negative by the overflow otherwise. Content
    /// 1300 high with a maximum of 1000 gives -300, which caps the layout at 1000; content 800 high
    /// gives 0.
    /// </summary>
    private void LateUpdate()
    {
      // Magic for Max size of viewport
      if (_viewportLayoutGroup != null && _viewportContent != null)
      {
        var contentRealHeight = _viewportContent.rect.height;
        var viewportHeight = Mathf.Min(_viewportMaxHeight, contentRealHeight);
        _viewportLayoutGroup.padding.bottom = Mathf.RoundToInt(Mathf.Min(0, viewportHeight - contentRealHeight));
      }
    }

    /// <summary>
    /// Takes ownership of cts: it is disposed here when the ID is blank or has no voice file, and
    /// otherwise stored so StopAudio can cancel it. A clip that finishes loading after cancellation
    /// is destroyed instead of played.
    /// </summary>
    public async Task PlayAudioWithId(string audioId, CancellationTokenSource cts)
    {
      if (string.IsNullOrWhiteSpace(audioId))
      {
        cts.Cancel();
        cts.Dispose();
        return;
      }
      StopAudio();

      var (found, path) = _localizedLoader.GetVoicePath(ProcedureIDSet.RemovePrefix(audioId));
      if (!found || path == null)
      {
        cts.Cancel();
        cts.Dispose();
        return;
      }

      _playAudioCTS = cts;
      var myToken = _playAudioCTS.Token;

      var (loaded, audioClip) = await LocalizedLoader.LoadAudioClipAsync(path, myToken);
      if (myToken.IsCancellationRequested)
      {
        if (loaded)
        {
          Destroy(audioClip);
        }
        return;
      }
      if (!loaded)
      {
        return;
      }

      await DoPlayAudioClip(audioClip, _playAudioCTS, myToken, true);
    }

    /// <summary>
    /// Sound-effect clips default to non-destroyable, so StopAudio leaves the clip asset intact.
    /// </summary>
    private async Task PlayAudioClip(AudioClip audioClip, bool audioClipDestroyable = false)
    {
      if (audioClip == null)
      {
        return;
      }
      StopAudio();

      var cts = _playAudioCTS = new CancellationTokenSource();
      var myToken = _playAudioCTS.Token;

      await DoPlayAudioClip(audioClip, cts, myToken, audioClipDestroyable);
    }

    /// <summary>
    /// Creates a detached 2D AudioSource on first use and reuses it afterwards. Polls every 10 ms
    /// until the clip ends or the token is cancelled. A natural end calls StopAudio to release the
    /// source and, if marked, the clip.
    /// </summary>
    private async Task DoPlayAudioClip(AudioClip audioClip, CancellationTokenSource cts, CancellationToken ct, bool audioClipDestroyable = false)
    {
      if (this == null)
      {
        return;
      }

      if (_audioSource == null)
      {
        var audioSourceObject = new GameObject("TempAudioSource", typeof(AudioSource));
        _audioSource = audioSourceObject.GetComponent<AudioSource>();
        _audioSource.spatialBlend = 0;
      }
      _audioSource.Stop();

      _audioClipCancelable = audioClipDestroyable;
      _audioClipDestroyable = audioClipDestroyable;
      // Uses the player's volume, or 1 when any part of that chain is null.
      _audioSource.volume = _player?.State?.Volume?.Value ?? 1;
      _audioSource.transform.SetPositionAndRotation(transform.position, transform.rotation);
      _audioSource.clip = audioClip;
      _audioSource.Play();
      while (!ct.IsCancellationRequested && _audioSource.isPlaying)
      {
        await Task.Delay(10);
      }

      if (!ct.IsCancellationRequested)
      {
        StopAudio();
      }
    }

    /// <summary>
    /// Clears _playAudioCTS before cancelling, so the awaiting playback loop sees cancellation and
    /// does not call StopAudio again. The clip is destroyed only when it was marked destroyable.
    /// </summary>
    public void StopAudio()
    {
      if (_audioSource == null)
      {
        return;
      }
      _audioSource.Stop();

      if (_playAudioCTS != null)
      {
        var temp = _playAudioCTS;
        _playAudioCTS = null;
        temp.Cancel();
        temp.Dispose();
      }

      if (_audioClipDestroyable && _audioSource.clip != null)
      {
        var temp = _audioSource.clip;
        _audioSource.clip = null;
        Destroy(temp);
      }
    }

    /// <summary>
    /// A feedback sound keeps playing after the window is gone; only a cancelable clip is stopped.
    /// The separate AudioSource object is destroyed once it falls quiet.
    /// </summary>
    private void OnDestroy()
    {
      _isDestroyed = true;
      if (_audioClipCancelable && _playAudioCTS != null)
      {
        StopAudio();
      }

      if (_audioSource != null)
      {
        DestroyAudioWhenQuiet(_audioSource);
      }
      if (_quiz != null)
      {
        QuizOperationHandler.RememberToDestroy(_quiz, this);
      }
    }

    /// <summary>
    /// Not awaited by OnDestroy. It polls every 10 ms while audio plays, waits 20 ms more, then
    /// destroys the source's GameObject.
    /// </summary>
    private async Task DestroyAudioWhenQuiet(AudioSource audioSource)
    {
      while (audioSource.isPlaying)
      {
        await Task.Delay(10);
      }

      await Task.Delay(20);
      Destroy(audioSource.gameObject);
    }
  }
}
