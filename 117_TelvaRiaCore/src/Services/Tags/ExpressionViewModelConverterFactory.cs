/*
 * Creates ExpressionViewModelConverter instances bound to the shared tags state provider.
 * GetConverter returns a new converter on each call, so the root list each converter accumulates
 * starts empty.
 */
using TelvaRia.Core.Services.Reporting;
using TelvaRia.Core.Services.StateProvider.Tags;

namespace TelvaRia.Core.Services.Tags
{
    public class ExpressionViewModelConverterFactory : IExpressionViewModelConverterFactory
    {
        private readonly ITagsStateProvider _tagsStateProvider;

        public ExpressionViewModelConverterFactory(ITagsStateProvider tagsStateProvider)
        {
            _tagsStateProvider = tagsStateProvider;
        }

        public IExpressionViewModelConverter GetConverter()
        {
            return new ExpressionViewModelConverter(_tagsStateProvider);
        }
    }
}
