/*
 * Gathers the OperationResult of each awaited operation and later reports any failures among them
 * together through the message box service. Call HandleErrorsIfAny before Dispose, because Dispose
 * empties the collected results.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using TelvaRia.Core.Extensions;
using TelvaRia.Model;
using Pelberia.Common;

namespace TelvaRia.Core.Utilities
{
    public class SafeOperationScope : IDisposable
    {
        private readonly IMessageBoxService _messageBoxService;
        private readonly List<OperationResult> _results = new List<OperationResult>();

        public SafeOperationScope(IMessageBoxService messageBoxService)
        {
            _messageBoxService = messageBoxService;
        }

        public void Dispose()
        {
            _results.Clear();
        }

        public async Task<TResult> Invoke<TResult>(Func<Task<OperationResult<TResult>>> callback)
        {
            // An exception thrown by the callback propagates and records nothing, so only returned
            // results reach HandleErrorsIfAny.
            var result = await callback.Invoke();

            _results.Add(result);
            return result.Result;
        }

        public async Task Invoke(Func<Task<OperationResult>> callback)
        {
            var result = await callback.Invoke();

            _results.Add(result);
        }

        public Task HandleErrorsIfAny()
        {
            // Passes a snapshot array, so results added while the report runs are not included.
            return _messageBoxService.LogErrorsAndNotifyIfAny(_results.ToArray());
        }
    }
}
