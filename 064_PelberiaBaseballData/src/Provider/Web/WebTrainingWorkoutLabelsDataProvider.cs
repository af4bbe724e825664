/*
 * Serves training workout labels from the remote client: reads go through its paged endpoints,
 * create and update pass whole batches to the matching calls, and delete sends ids only when there
 * are some.
 */
using Pelberia.Api.Commands.Baseball;
using Pelberia.Client;
using Pelberia.Data.OfflineSupport;
using LanvaLix;
using LanvaLix.Baseball.Practice;

namespace Pelberia.Baseball.Data.Provider.Web;

internal sealed class WebTrainingWorkoutLabelsDataProvider : WebDataProviderBase<TrainingWorkoutLabel>, ITrainingWorkoutLabelDataProvider
{
    internal WebTrainingWorkoutLabelsDataProvider(ISynergyClient webClient, IdFactory idFactory) : base(webClient, idFactory)
    {
    }

    /// <summary>
    /// Reading Local through this interface always throws InvalidOperationException.
    /// </summary>
    ITrainingWorkoutLabelDataProvider ITrainingWorkoutLabelDataProvider.Local => throw new InvalidOperationException();

    /// <summary>
    /// The client's GetAll helper drives the paging and supplies the skip offset for each Get call.
    /// </summary>
    public Task<IEnumerable<TrainingWorkoutLabel>> GetAll(bool syncToOffline = false, CancellationToken cancellation = default)
    {
        return _webClient.GetAll<TrainingWorkoutLabel>(o => _webClient.Baseball.TrainingWorkoutLabels.Get(o.Skip, null, cancellation));
    }

    public override async Task<IEnumerable<TrainingWorkoutLabel>> GetById(IEnumerable<string> ids, CancellationToken cancellation = default)
    {
        PagedResponse<TrainingWorkoutLabel> page = null;
        // Offset of the next page: the number of records read so far.
        var read = 0;

        do
        {
            // The first request has no offset; each later request starts after the records read so far,
            // until that count reaches TotalRecords (or a page comes back empty).
            page = page == null
                ? await _webClient.Baseball.TrainingWorkoutLabels.Get(ids)
                : await _webClient.Baseball.TrainingWorkoutLabels.Get(ids, read);
            // A page with a null Result adds zero and also fails the loop condition, so a missing
            // result ends the paging.
            read += page.Result?.Count ?? 0;
        } while (page.Result?.Count > 0 && read < page.TotalRecords);

        return null;
    }

    protected override Task<Response<IEnumerable<string>>> InsertCore(IEnumerable<TrainingWorkoutLabel> labels) => _webClient.Baseball.TrainingWorkoutLabels.Create(labels);

    protected override Task<Response> UpdateCore(IEnumerable<TrainingWorkoutLabel> labels) => _webClient.Baseball.TrainingWorkoutLabels.Update(labels);

    /// <summary>
    /// An empty id list completes at once without sending a request to the server.
    /// </summary>
    public Task DeleteById(IEnumerable<string> labelIds)
    {
        return labelIds.IsEmpty() == true ? Task.CompletedTask : _webClient.Baseball.TrainingWorkoutLabels.Delete(labelIds);
    }
}
