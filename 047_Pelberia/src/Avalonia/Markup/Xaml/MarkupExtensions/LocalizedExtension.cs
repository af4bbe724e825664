/*
 * Provides a static member's value as a binding that re-reads it each time InvalidateAll fires.
 */
using System;
using System.Reactive;
using System.Reactive.Linq;
using System.Reactive.Subjects;

using Avalonia;
using Avalonia.Markup.Xaml;

namespace Avalonia.Markup.Xaml.MarkupExtensions;

public class LocalizedExtension : StaticExtension
{
    /// <summary>
    /// BehaviorSubject replays its last item to new subscribers, so each binding gets a value
    /// immediately.
    /// </summary>
    private static readonly ISubject<Unit> _observable = new BehaviorSubject<Unit>(Unit.Default);

    public LocalizedExtension() { }

    public LocalizedExtension(string member) : base(member) { }

    public static void InvalidateAll() => _observable.OnNext(Unit.Default);

    public override object ProvideValue(IServiceProvider serviceProvider)
    {
        var valueGetter = TryGetMemberValue(serviceProvider);
        return _observable.Select(_ => valueGetter()).ToBinding();
    }
}
