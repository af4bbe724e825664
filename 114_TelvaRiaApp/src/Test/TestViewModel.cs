/*
 * Drives the message box service from three commands: one message, five messages started 100 ms
 * apart, and five started back to back. Both batch variants keep every returned task, await them
 * all together and then show a confirmation.
 */
using Pelberia.Common.ViewModels;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Input;
using TelvaRia.Core.ViewModels.Tags;
using Pelberia.Common;
using Pelberia.Common.Services;


namespace TelvaRia.App.Test
{
    public class TestViewModel : RoutableViewModelBase, IFullScreenRoutableViewModel
    {
        /// <summary>
        /// Size of each batch, also quoted in the confirmation text.
        /// </summary>
        private const int MultipleMessagesCount = 5;
        private readonly IMessageBoxService _messageBoxService;

        public TestViewModel(IMessageBoxService messageBoxService)
        {
            _messageBoxService = messageBoxService;

            ShowSingleMessageCommand = ReactiveUI.ReactiveCommand.CreateFromTask(OnShowSingleMessage);
            ShowMultipleDelayedMessagesCommand = ReactiveUI.ReactiveCommand.CreateFromTask(OnShowMultipleDelayedMessages);
            ShowMultipleImmediateMessagesCommand = ReactiveUI.ReactiveCommand.CreateFromTask(OnShowMultipleImmediateMessages);
        }

        public ICommand ShowSingleMessageCommand { get; }
        public ICommand ShowMultipleDelayedMessagesCommand { get; }
        public ICommand ShowMultipleImmediateMessagesCommand { get; }

        private async Task OnShowSingleMessage()
        {
            await _messageBoxService.ShowMessage("Info", "Test message from Basketball", MessageButtons.OK);
        }

        private async Task OnShowMultipleDelayedMessages()
        {
            var tasks = new List<Task<bool?>>();
            // Counts from 1 to 5 inclusive, so the messages are numbered 1 to 5.
            for (var i = 1; i <= MultipleMessagesCount; i++)
            {
                // The task is not awaited here, so this message is still pending when the next one
                // starts.
                var task = _messageBoxService.ShowMessage("Info", $"Test message from Basketball: {i}", MessageButtons.OK);
                tasks.Add(task);

                // Starts fall at 0, 100, 200, 300 and 400 ms, and one more delay follows the last
                // start.
                await Task.Delay(100);
            }

            // If any task faults, WhenAll throws and the confirmation is not shown.
            await Task.WhenAll(tasks);
            await _messageBoxService.ShowMessage("Info", $"Successfully awaited {MultipleMessagesCount} chained delayed messages.", MessageButtons.OK);
        }

        private async Task OnShowMultipleImmediateMessages()
        {
            var tasks = new List<Task<bool?>>();
            for (var i = 1; i <= MultipleMessagesCount; i++)
            {
                // No delay, so all five calls are made before any of them is awaited.
                var task = _messageBoxService.ShowMessage("Info", $"Test message from Basketball: {i}", MessageButtons.OK);
                tasks.Add(task);
            }

            await Task.WhenAll(tasks);
            await _messageBoxService.ShowMessage("Info", $"Successfully awaited {MultipleMessagesCount} chained immediate messages.", MessageButtons.OK);
        }
    }
}
