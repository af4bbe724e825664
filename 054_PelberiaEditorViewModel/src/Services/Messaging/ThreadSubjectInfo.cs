/*
 * Groups the edit and clip details that describe a thread's subject.
 */
namespace Pelberia.Editor.ViewModel.Services.Messaging;

public record ThreadSubjectInfo(EditInfo EditInfo, ClipInfo ClipInfo);
