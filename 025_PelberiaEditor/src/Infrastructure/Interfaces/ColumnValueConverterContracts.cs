/*
 * Marker interfaces that add nothing to IColumnValueConverter. Each exists so that a converter can
 * be registered and resolved under its own type.
 */
namespace Pelberia.Editor.Infrastructure.Interfaces;

// The contracts under which the playlist columns ask the container for their value converter
// (BasePlaylistViewColumn.ValueConverterContractType); the views register one converter per contract.

public interface ITimeSpanToStringConverter : IColumnValueConverter { }

/// <summary>
/// As a separate type it has its own registration, apart from ITimeSpanToStringConverter.
/// </summary>
public interface ITimeSpanToStringWithHundredsConverter : IColumnValueConverter { }

public interface IDurationToStringConverter : IColumnValueConverter { }

public interface IGameClockToStringConverter : IColumnValueConverter { }

public interface IGameDateToStringConverter : IColumnValueConverter { }

public interface IGamePeriodToStringConverter : IColumnValueConverter { }

public interface IRoundingNumberConverter : IColumnValueConverter { }

public interface IPelberiaStringToExportConverter : IColumnValueConverter { }

public interface IPlayCallConverter : IColumnValueConverter { }

public interface IPlayTypeConverter : IColumnValueConverter { }

public interface IPlayerTagsConverter : IColumnValueConverter { }

public interface ITagsConverter : IColumnValueConverter { }

public interface ITeamTagsConverter : IColumnValueConverter { }

/// <summary>
/// Its registration is independent of the IPlayCallConverter, IPlayTypeConverter and ITagsConverter
/// registrations.
/// </summary>
public interface ISportExcludingPlayTypeAndPlayCallTagsConverter : IColumnValueConverter { }
