/*
 * Parses the XML text into instance records, returning null unless the root element is named file.
 * The session start time and sort type are read as empty strings when absent. Each instance node
 * under ALL_INSTANCES is kept only when its fields parse.
 */
using System.Globalization;
using System.Xml;

namespace Pelberia.Editor.Infrastructure.Services.Content.Import;

public static class BralavanXmlParser
{
  public static BralavanData? TryParseXml(string text)
  {
    XmlDocument doc = new();
    // LoadXml throws on malformed text, and the import service catches and logs that exception.
    doc.LoadXml(text);

    XmlElement? rootElement = doc.DocumentElement;
    if (rootElement is null || rootElement.Name != "file")
    {
      return null;
    }
    
    string startTime = rootElement.SelectSingleNode("SESSION_INFO/start_time")?.InnerText ?? "";
    string sortType = rootElement.SelectSingleNode("SORT_INFO/sort_type")?.InnerText ?? "";

    XmlNodeList? instanceNodes = rootElement.SelectNodes("ALL_INSTANCES/instance");
    if (instanceNodes is null)
    {
      return null;
    }

    List<BralavanInstance> instances = [];

    foreach (XmlNode instanceNode in instanceNodes)
    {
      string idText = instanceNode.SelectSingleNode("ID")?.InnerText ?? "";
      string startText = instanceNode.SelectSingleNode("start")?.InnerText ?? "";
      string endText = instanceNode.SelectSingleNode("end")?.InnerText ?? "";
      string code = instanceNode.SelectSingleNode("code")?.InnerText ?? "";

      // Extract label group if exists
      string labelGroup = instanceNode.SelectSingleNode("label/group")?.InnerText ?? "";

      // Extract label text if exists
      string labelText = instanceNode.SelectSingleNode("label/text")?.InnerText ?? "";

      // Prefix label text with the group if a group exists
      string label = string.IsNullOrEmpty(labelGroup)
        ? labelText
        : labelGroup + " - " + labelText;

      string freeText = instanceNode.SelectSingleNode("free_text")?.InnerText ?? "";

      // Instances with a non-integer ID, an unparseable start or end, or an empty code are skipped
      // without notice. Start and end are parsed with the invariant culture, so the decimal
      // separator is always a dot.
      if (int.TryParse(idText, out int id) &&
          double.TryParse(startText, NumberStyles.Float, CultureInfo.InvariantCulture, out double start) &&
          double.TryParse(endText, NumberStyles.Float, CultureInfo.InvariantCulture, out double end) &&
          !string.IsNullOrEmpty(code))
      {
        instances.Add(new BralavanInstance (id, start, end, code, label, freeText));
      }
    }

    BralavanData data = new (instances, startTime, sortType);
    return data;
  }
}
