using System;
using System.Collections.Generic;
using BelvoTo.ContentSystem;
using BelvoTo.Multiplayer;
using UnityEngine;

namespace BelvoTo.Common
{
    /// <summary>
    /// The learning-management side of training: what a trainee answered in a procedure's quiz
    /// questions, kept for the session's results.
    /// </summary>
    public class LmsManager : MonoBehaviour
    {
        /// <summary>One answered quiz question: the question, the answers given and whether they were right.</summary>
        [Serializable]
        public class ProcedureQuestionAnswer
        {
            public string QuestionId;
            public string QuestionText;
            public bool Correct;
            public List<string> Answers;
            public DateTime AnsweredAt = DateTime.UtcNow;
        }

        private readonly List<ProcedureQuestionAnswer> _answers = new List<ProcedureQuestionAnswer>();
        private ContentSpaceManager _contentSpaceManager;

        public IReadOnlyList<ProcedureQuestionAnswer> Answers => _answers;

        public event Action<ProcedureQuestionAnswer> QuestionAnswered;

        public void Init(ContentSpaceManager contentSpaceManager, StorageManager storageManager, IMatchMaker matchMaker)
        {
            _contentSpaceManager = contentSpaceManager;
            // The LMS launch state the launchers (command line, deep links) fill and the training views read.
            new global::Synergy.SynergyAppState.LmsStateHolder().Publish();
        }

        public void SendQuestionAnswer(ProcedureQuestionAnswer answer)
        {
            if (answer == null)
                return;
            _answers.Add(answer);
            Debug.Log($"[LmsManager] {(answer.Correct ? "Correct" : "Wrong")} answer to \"{answer.QuestionText}\" in {_contentSpaceManager?.ActiveContentSpace?.Title ?? "no space"}: {string.Join(", ", answer.Answers ?? new List<string>())}");
            QuestionAnswered?.Invoke(answer);
        }
    }
}
