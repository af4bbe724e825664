/*
 * Pairs a thread key with the edit and clip details that describe the thread's subject.
 */
namespace Pelberia.Editor.ViewModel.Services.Messaging;

public record ThreadInfoChange(ThreadKey Key, ThreadSubjectInfo SubjectInfo);
