namespace LanvaLix.Operations.LoggerTraining
{
    /// <inheritdoc cref="DummyEvent" />
    public class BaseballDummyEvent : DummyEvent
    {
    }
}
