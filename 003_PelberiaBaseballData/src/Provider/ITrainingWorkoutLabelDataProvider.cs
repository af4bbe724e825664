/*
 * Declares access to training workout labels: reading all of them or reading by id, and inserting,
 * updating or deleting batches. Local returns the same interface as a second source.
 */
using LanvaLix.Baseball.Practice;

namespace Pelberia.Baseball.Data.Provider;

public interface ITrainingWorkoutLabelDataProvider
{
    ITrainingWorkoutLabelDataProvider Local { get; }
        
    Task<IEnumerable<TrainingWorkoutLabel>> GetAll(bool syncToOffline = false, CancellationToken cancellation= default);

    Task<IEnumerable<TrainingWorkoutLabel>> GetById(IEnumerable<String> ids, CancellationToken cancellation = default);

    Task Insert(IEnumerable<TrainingWorkoutLabel> labels);
    
    Task Update(IEnumerable<TrainingWorkoutLabel> labels);

    Task DeleteById(IEnumerable<String> labelIds);
}
