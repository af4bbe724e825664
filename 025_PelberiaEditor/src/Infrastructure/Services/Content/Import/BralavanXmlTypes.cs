/*
 * Value records for parsed XML: instances with timing, code, label and free text, plus session
 * metadata.
 */
namespace Pelberia.Editor.Infrastructure.Services.Content.Import;

public record BralavanInstance(int Id, double Start, double End, string Code, string Label = "", string FreeText = "");
public record BralavanData(List<BralavanInstance> Instances, string StartTime, string SortType);
