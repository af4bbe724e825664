/*
 * Renders an object graph as text by filling string templates taken from a config text, or from an
 * embedded resource when no config is given. The constructor removes // comments and then splits
 * the config into three maps keyed by name: type templates, named templates and format strings.
 * ApplyTemplate rewrites one template in a fixed order of passes: optional [[...]] sections,
 * {#List} expansions, {=$...} conditions, {$...} own properties, {^...} parent properties and
 * {%Index}. Each pass scans the template as the earlier passes left it. ResolveValue turns each
 * value into text through a named template, a format, a type template, a custom formatter or
 * ToString. GetValueByPath walks dotted paths and lets the additionalProperties map supply values
 * per object before reflection is used.
 */
using Pelberia.Media.Formats.Common;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;

namespace Pelberia.Media.Formats.Common
{
    /// <summary>
    /// Subclasses pass the config and a default resource path to the constructor and then call
    /// ApplyTemplate or ApplyTemplateByName. The shown code fills the four dictionaries once and
    /// afterwards only reads them.
    /// </summary>
    public abstract class TemplatedSerializerBase
    {
        // e.g. 
        // // Comment line
        private static readonly Regex _commentRegex = new Regex(@"//(.*?)\r?\n", RegexOptions.Singleline, TimeSpan.FromMilliseconds(500));

        // e.g.:
        // [typeTemplate:HLSMasterPlaylist][line1 {%PropertyName}, etc][/typeTemplate]
        private static readonly Regex _typeTemplateRegex = new Regex(@"\[typeTemplate:([A-Za-z0-9_]+)\][\r]?[\n]?(.*?)[\r]?[\n]?\[/typeTemplate\]", RegexOptions.Singleline, TimeSpan.FromMilliseconds(500));

        // e.g.:
        // [namedTemplate:templateName][someTemplateText][/namedTemplate]
        private static readonly Regex _namedTemplateRegex = new Regex(@"\[namedTemplate:([A-Za-z0-9_]+)\][\r]?[\n]?(.*?)[\r]?[\n]?\[/namedTemplate\]", RegexOptions.Singleline, TimeSpan.FromMilliseconds(500));

        // e.g.:
        // [[...]]
        private static readonly Regex _optionalSubstringRegex = new Regex(@"\[\[(.*?)\]\]", RegexOptions.Singleline, TimeSpan.FromMilliseconds(500));

        // e.g.:
        // {#RenditionStreams} [optional template inside]
        private static readonly Regex _listRegex = new Regex(@"{#([A-Za-z0-9]+)}", RegexOptions.None, TimeSpan.FromMilliseconds(500));

        // e.g.:
        // {$PropertyName}
        // {$PropertyName,templateName}
        // {$PropertyName,templateName,objectToStringFormat}
        private static readonly Regex _propertyRegex = new Regex(@"{\$([A-Za-z0-9_\.]*)(,([A-Za-z0-9_\.]*))?(,([A-Za-z0-9_\.]*))?}", RegexOptions.None, TimeSpan.FromMilliseconds(500));

        // e.g.:
        // {=$PropertyName=value1}
        private static readonly Regex _conditionRegex = new Regex(@"{=\$([A-Za-z0-9_\.]*)=([A-Za-z0-9_]+(\|[A-Za-z0-9_]+)*)}", RegexOptions.None, TimeSpan.FromMilliseconds(500));

        // e.g.:
        // {^PropertyName}
        // {^PropertyName,templateName}
        // {^PropertyName,templateName,objectToStringFormat}
        private static readonly Regex _parentPropertyRegex = new Regex(@"{\^([A-Za-z0-9_\.]*)(,([A-Za-z0-9_\.]*))?(,([A-Za-z0-9_\.]*))?}", RegexOptions.None, TimeSpan.FromMilliseconds(500));

        // e.g.:
        // {%PropertyName}
        // {%PropertyName,templateName}
        // {%PropertyName,templateName,objectToStringFormat}
        private static readonly Regex _builtInPropertyRegex = new Regex(@"{%([A-Za-z0-9_\.]*)(,([A-Za-z0-9_\.]*))?(,([A-Za-z0-9_\.]*))?}", RegexOptions.None, TimeSpan.FromMilliseconds(500));

        // e.g.:
        // [toStringFormat:PropertyTypeName]formatString{CultureInvariant}[/toStringFormat]
        private static readonly Regex _toStringFormatsRegex = new Regex(@"\[toStringFormat:([A-Za-z0-9_]+)\][\r]?[\n]?(.*?)[\r]?[\n]?\[/toStringFormat\]", RegexOptions.Singleline, TimeSpan.FromMilliseconds(500));

        /// <summary>
        /// Keyed by exact runtime type, so a formatter registered for a base type is not used for a
        /// derived type. May be null, in which case ResolveValue skips this branch.
        /// </summary>
        protected Dictionary<Type, Func<object, string>> _customFormatters;
        /// <summary>
        /// Keyed by Type.Name with no namespace, so two types with the same simple name share one
        /// template.
        /// </summary>
        protected Dictionary<string, string> _typeTemplates;
        /// <summary>
        /// Selected by the second argument of a placeholder, as in {$Prop,name}, or by
        /// ApplyTemplateByName.
        /// </summary>
        protected Dictionary<string, string> _namedTemplates;
        /// <summary>
        /// Keyed by type name; a value uses its type's format only if it has no explicit format, no
        /// type template and no custom formatter.
        /// </summary>
        protected Dictionary<string, string> _toStringFormats;

        /// <summary>
        /// Only a null config loads the resource; an empty string is kept and yields empty maps.
        /// Comment removal runs before any section is parsed, so text from // to the end of its
        /// line is dropped everywhere, inside sections too. A // on a final line with no newline is
        /// left in place.
        /// </summary>
        protected TemplatedSerializerBase(string templatesConfig, string defaultTemplatesConfigPath,
            Dictionary<Type, Func<object, string>> customFormatters = null)
        {
            if (templatesConfig == null)
            {
                templatesConfig = ResourceReader.ReadResource(defaultTemplatesConfigPath);
            }

            _customFormatters = customFormatters;

            // Remove any comments
            templatesConfig = _commentRegex.Replace(templatesConfig, "");

            // Get any type-specific templates in the template file
            var typeTemplateMatches = _typeTemplateRegex.Matches(templatesConfig);

            _typeTemplates = new Dictionary<string, string>();

            foreach (Match match in typeTemplateMatches)
            {
                if (match.Success && match.Groups.Count == 3)
                {
                    // [typeTemplate:typeName]value[/typeTemplate]
                    var typeName = match.Groups[1].Value;
                    // The pattern trims one line break after the opening tag and one before the
                    // closing tag. For example, "[typeTemplate:X]\nA\n[/typeTemplate]" stores "A".
                    var template = match.Groups[2].Value;

                    // Uses indexer assignment rather than Add, so a later section with the same
                    // type name replaces an earlier one instead of throwing.
                    _typeTemplates[typeName] = template;
                }
            }

            var namedTemplateMatches = _namedTemplateRegex.Matches(templatesConfig);

            _namedTemplates = new Dictionary<string, string>();

            foreach (Match match in namedTemplateMatches)
            {
                if (match.Success && match.Groups.Count == 3)
                {
                    // [namedTemplate:templateName]value[/namedTemplate]
                    var templateName = match.Groups[1].Value;
                    var template = match.Groups[2].Value;

                    // As with type templates, a duplicate name keeps the last section.
                    _namedTemplates[templateName] = template;
                }
            }

            var toStringFormatMatches = _toStringFormatsRegex.Matches(templatesConfig);

            _toStringFormats = new Dictionary<string, string>();

            foreach (Match match in toStringFormatMatches)
            {
                if (match.Success && match.Groups.Count == 3)
                {
                    // [toStringFormat:typeName]value[/toStringFormat]
                    var propertyTypeName = match.Groups[1].Value;
                    // The body is later passed as the format argument of the value's ToString
                    // overload.
                    var format = match.Groups[2].Value;

                    // A duplicate type name keeps the last format.
                    _toStringFormats[propertyTypeName] = format;
                }
            }
        }

        /// <summary>
        /// Matches on the runtime type's simple name and calls GetType, so obj must not be null.
        /// Subclasses can override this together with GetTemplate to change how templates are
        /// found.
        /// </summary>
        protected virtual bool HasTemplate(object obj)
        {
            return _typeTemplates != null && _typeTemplates.ContainsKey(obj.GetType().Name);
        }

        /// <summary>
        /// Returns null when there is no type template; callers in this class check HasTemplate
        /// first.
        /// </summary>
        protected virtual string GetTemplate(object obj)
        {
            if (HasTemplate(obj))
            {
                return _typeTemplates[obj.GetType().Name];
            }

            return null;
        }

        /// <summary>
        /// Runs the template at top level: no parent, no list index, no additional properties and
        /// not optional. {^...} and {%Index} therefore throw here, and so does any condition
        /// outside a [[...]] section.
        /// </summary>
        protected string ApplyTemplateByName(object obj, string templateName)
        {
            if (!_namedTemplates.ContainsKey(templateName))
            {
                throw new ArgumentException("Missing template " + templateName + ".");
            }

            return ApplyTemplate(obj, null, _namedTemplates[templateName], false, null, null);
        }

        /// <summary>
        /// Top-level entry point. additionalProperties is passed unchanged through every nested
        /// call.
        /// </summary>
        protected string ApplyTemplate(object obj, Dictionary<object, Dictionary<string, object>> additionalProperties = null)
        {
            if (!HasTemplate(obj))
            {
                throw new ArgumentException("Template for " + obj.GetType().Name + " not found.");
            }

            string template = GetTemplate(obj);

            return ApplyTemplate(obj, null, template, false, null, additionalProperties);
        }

        /// <summary>
        /// The parent is the object whose template referenced obj, and indexInList is set for list
        /// items and their nested values. An optional call returns null or an empty string when its
        /// section must disappear. The Replace calls below treat a null new value as empty, which
        /// removes the section. For example, "A[[,B={$Bandwidth}]]" gives "A" when Bandwidth is
        /// null and "A,B=1000" when it is 1000.
        /// </summary>
        protected string ApplyTemplate(object obj, object parent, string template, bool isOptional, int? indexInList, Dictionary<object, Dictionary<string, object>> additionalProperties)
        {
            // ex: [[...]]
            foreach (Match match in _optionalSubstringRegex.Matches(template))
            {
                if (match.Success && match.Groups.Count == 2)
                {
                    string matchText = match.Groups[0].Value;
                    string innerTemplate = match.Groups[1].Value;

                    // The inner text is rendered separately with isOptional set, using the same
                    // obj, parent and index. Every identical copy of the section receives the same
                    // result.
                    template = template.Replace(matchText, ApplyTemplate(obj, parent, innerTemplate, true, indexInList, additionalProperties));
                }
            }

            // ex: {#StreamRenditions} [optional template inside]
            foreach (Match match in _listRegex.Matches(template))
            {
                if (match.Success && match.Groups.Count == 2)
                {
                    // {#StreamRenditions}
                    var matchText = match.Groups[0].Value;

                    // StreamRenditions
                    var propertyName = match.Groups[1].Value;

                    // Only a direct property is read here. Dotted paths and additionalProperties
                    // are not used for lists, and the pattern allows neither dots nor underscores.
                    var prop = obj.GetType().GetRuntimeProperty(propertyName);

                    var list = (IEnumerable)prop.GetValue(obj);
                    var sb = new StringBuilder();
                    int count = 0;

                    foreach (var li in list)
                    {
                        // Each item has no named template or format, so it is rendered by its own
                        // type template, custom formatter, format or ToString. obj becomes the
                        // item's parent for {^...}, and count becomes its {%Index}.
                        var serialized = ResolveValue(li, obj, null, null, false, count, additionalProperties); //Count = index of item in list
                        // Items are joined with no separator, so any separator or line break
                        // belongs in the item's own template. An empty item is skipped but still
                        // advances the index. For items a, b and c where b renders empty, the
                        // output holds a and c with indices 0 and 2.
                        if (!string.IsNullOrEmpty(serialized)) 
                        {
                            sb.Append(serialized);
                        }

                        count++;
                    }

                    template = template.Replace(matchText, sb.ToString());
                }
            }

            // Serialize this object
            string objTypeName = obj.GetType().Name;

            // ex: {=$SomeProperty=mymedia}
            foreach (Match match in _conditionRegex.Matches(template))
            {
                if (match.Success && match.Groups.Count == 4)
                {
                    // {=$StreamRenditions=master}
                    var matchText = match.Groups[0].Value;

                    // A condition can only hide an optional section, so one outside [[...]] is
                    // rejected.
                    if (!isOptional)
                    {
                        throw new ArgumentException("Condition " + matchText + " outside of optional template section.");
                    }

                    // StreamRenditions
                    var propertyName = match.Groups[1].Value;

                    // An empty path resolves to obj itself.
                    var propertyObj = GetValueByPath(obj, propertyName, additionalProperties);

                    // master
                    var propertyValues = match.Groups[2].Value.Split('|');

                    // ignoreTemplate is true, so the value is compared as formatted text rather
                    // than as template output.
                    var memberValue = ResolveValue(propertyObj, obj, null, null, true, indexInList, additionalProperties);

                    // Compares ordinally and case-sensitively against each alternative.
                    // {=$Type=Master|Media} passes when the text is exactly "Master" or "Media". A
                    // null value never matches, so a missing property hides the section.
                    if (propertyValues.Contains(memberValue))
                    {
                        // A passed condition leaves no text behind; the rest of the section is
                        // kept.
                        template = template.Replace(matchText, "");
                    }
                    else
                    {
                        // Returning null makes the caller's Replace remove the whole [[...]]
                        // section.
                        return null;//Optional content
                    }
                }
            }

            // ex: {$SomeInstanceProperty}
            foreach (Match match in _propertyRegex.Matches(template))
            {
                // The optional groups 3 and 5 are empty strings when the template name or format
                // is left out.
                if (match.Success && match.Groups.Count == 6)
                {
                    // {$PropertyName,namedTemplate,objectToStringFormat}
                    var matchText = match.Groups[0].Value;
                    
                    // PropertyName
                    var propertyName = match.Groups[1].Value;

                    // namedTemplate
                    var templateName = match.Groups[3].Value;

                    // objectToStringFormat
                    var objectToStringFormat = match.Groups[5].Value;

                    var propertyObj = GetValueByPath(obj, propertyName, additionalProperties);

                    // When the path resolves to obj itself, as with {$}, ignoreTemplate stops obj
                    // from re-entering its own type template, which would repeat this same
                    // placeholder without end. obj becomes the value's parent.
                    var propertyStringValue = propertyObj != null ? ResolveValue(propertyObj, obj, templateName, objectToStringFormat, propertyObj == obj, indexInList, additionalProperties) : null;

                    // Null and empty are treated alike: an optional section is emptied, and
                    // anywhere else the call throws.
                    if (string.IsNullOrEmpty(propertyStringValue))
                    {
                        if (isOptional)
                        {
                            return string.Empty;
                        }

                        throw new ArgumentException("Unable to resolve " + propertyName + " on " + objTypeName + ".");
                    }

                    // Replace swaps every identical placeholder at once, so repeated placeholders
                    // share the first match's text.
                    template = template.Replace(matchText, propertyStringValue);
                }
            }

            // ex: {^SomeParentInstanceProperty}
            foreach (Match match in _parentPropertyRegex.Matches(template))
            {
                if (match.Success && match.Groups.Count == 6)
                {
                    // {^PropertyName,namedTemplate,objectToStringFormat}
                    var matchText = match.Groups[0].Value;

                    // PropertyName
                    var propertyName = match.Groups[1].Value;

                    // namedTemplate
                    var templateName = match.Groups[3].Value;

                    // objectToStringFormat
                    var objectToStringFormat = match.Groups[5].Value;

                    // The parent is null at top level and in ApplyTemplateByName. It is set only
                    // for list items and for values rendered from another template.
                    if (parent == null)
                    {
                        throw new ArgumentException("Cannot reference parent property " + propertyName + " as object has no parent.");
                    }

                    // The path is resolved on the parent, but the value is rendered with obj as
                    // its parent.
                    var propertyObj = GetValueByPath(parent, propertyName, additionalProperties);

                    var propertyStringValue = propertyObj != null ? ResolveValue(propertyObj, obj, templateName, objectToStringFormat, propertyObj == obj, indexInList, additionalProperties) : null;

                    if (string.IsNullOrEmpty(propertyStringValue))
                    {
                        if (isOptional)
                        {
                            return string.Empty;
                        }

                        throw new ArgumentException("Unable to resolve " + propertyName + " on " + objTypeName + ".");
                    }

                    template = template.Replace(matchText, propertyStringValue);
                }
            }

            // ex: {%SomeBuiltInProperty}
            foreach (Match match in _builtInPropertyRegex.Matches(template))
            {
                if (match.Success && match.Groups.Count == 6)
                {
                    // {%PropertyName,namedTemplate,objectToStringFormat}
                    var matchText = match.Groups[0].Value;

                    // PropertyName
                    var propertyName = match.Groups[1].Value;

                    // namedTemplate
                    var templateName = match.Groups[3].Value;

                    // objectToStringFormat
                    var objectToStringFormat = match.Groups[5].Value;

                    // "Index" is the only built-in name. Any other name keeps this null and goes
                    // to the unresolved branch.
                    string builtInStringValue = null;

                    // Serialize a built-in property
                    if (propertyName == "Index")
                    {
                        // The index is set for list items and passed down to their nested
                        // templates.
                        if (!indexInList.HasValue)
                        {
                            throw new ArgumentException("%Index can only be used for elements in a list.");
                        }

                        // The index is formatted like any other value, so a format applies. Index
                        // 7 with {%Index,,D3} gives "007".
                        builtInStringValue = ResolveValue(indexInList, obj, templateName, objectToStringFormat, false, indexInList, additionalProperties);
                    }

                    if (string.IsNullOrEmpty(builtInStringValue))
                    {
                        if (isOptional)
                        {
                            return string.Empty;
                        }

                        throw new ArgumentException("Unable to resolve " + propertyName + " on " + objTypeName + ".");
                    }

                    template = template.Replace(matchText, builtInStringValue);
                }
            }

            return template;
        }

        /// <summary>
        /// Returns null for a null obj. Otherwise the first matching rule wins, in this order:
        /// named template, explicit format, type template, custom formatter, type-name format,
        /// string escaping, ToString(CultureInfo) and plain ToString. An unknown template name
        /// falls through to the later rules without an error.
        /// </summary>
        private string ResolveValue(object obj, object parent, string objectTemplate, string objectToString, bool ignoreTemplate, int? indexInList, Dictionary<object, Dictionary<string, object>> additionalProperties)
        {
            string lineString = null;

            if (obj != null)
            {
                var type = obj.GetType();

                // Use the object's template name if declared
                if (!ignoreTemplate && !string.IsNullOrEmpty(objectTemplate) && _namedTemplates.ContainsKey(objectTemplate))
                {
                    var template = _namedTemplates[objectTemplate];
                    // A named template is applied with isOptional false, so an unresolved value
                    // inside it throws even when it is referenced from a [[...]] section.
                    lineString = ApplyTemplate(obj, parent, template, false, indexInList, additionalProperties);
                }
                else
                {
                    MethodInfo toStringMethod;

                    // Use this object's toStringFormat, if declared
                    if (!string.IsNullOrEmpty(objectToString))
                    {
                        // Type has a ToStringWithCulture method, so call it
                        toStringMethod = obj.GetType().GetRuntimeMethod("ToString", new Type[] { typeof(string), typeof(CultureInfo) });
                        // A ToString(string, CultureInfo) overload is preferred and called with
                        // the invariant culture. Otherwise ToString(string) is used, and a type
                        // with neither throws.
                        if (toStringMethod != null)
                        {
                            lineString = (string)toStringMethod.Invoke(obj, new object[] { objectToString, CultureInfo.InvariantCulture });
                        }
                        else
                        {
                            // Type has a ToString method with a format argument, so call it
                            toStringMethod = obj.GetType().GetRuntimeMethod("ToString", new Type[] { typeof(string) });
                            if (toStringMethod == null)
                            {
                                throw new ArgumentException("Type " + obj.GetType().Name + " has a ToString format declared but has no ToString method with string argument.");
                            }

                            lineString = (string)toStringMethod.Invoke(obj, new[] { objectToString });
                        }
                    }
                    // Use the type's template if it has one
                    else if (!ignoreTemplate && HasTemplate(obj))
                    {
                        // The type template is skipped when ignoreTemplate is set, as for
                        // conditions and self references.
                        var template = GetTemplate(obj);
                        lineString = ApplyTemplate(obj, parent, template, false, indexInList, additionalProperties);
                    }
                    // Use a custom formatter for this type if one is declared
                    else if (_customFormatters != null && _customFormatters.ContainsKey(type))
                    {
                        // The dictionary lookup uses the exact runtime type.
                        lineString = _customFormatters[type](obj);
                    }
                    // Use this type's format, if declared
                    else if (_toStringFormats != null && _toStringFormats.ContainsKey(type.Name))
                    {
                        // Uses the same overload order as an explicit format.
                        var format = _toStringFormats[type.Name];

                        // Type has a ToStringWithCulture method, so call it
                        toStringMethod = obj.GetType().GetRuntimeMethod("ToString", new Type[] { typeof(string), typeof(CultureInfo) });
                        if (toStringMethod != null)
                        {
                            lineString = (string)toStringMethod.Invoke(obj, new object[] { format, CultureInfo.InvariantCulture });
                        }
                        else
                        {
                            // Type has a ToString method with a format argument, so call it
                            toStringMethod = obj.GetType().GetRuntimeMethod("ToString", new Type[] { typeof(string) });
                            if (toStringMethod == null)
                            {
                                throw new ArgumentException("Type " + obj.GetType().Name + " has a ToString format declared but has no ToString method with string argument.");
                            }

                            lineString = (string)toStringMethod.Invoke(obj, new[] { format });
                        }
                    }
                    else if (obj is string)
                    {
                        // Each double quote becomes a backslash and a quote, so a"b renders as
                        // a\"b. A String type template, formatter or format would take priority
                        // over this.
                        lineString = ((string)obj).Replace("\"", "\\\"");
                    }
                    // Type has a ToStringWithCulture method, so call it
                    else if ((toStringMethod = obj.GetType().GetRuntimeMethod("ToString", new Type[] { typeof(CultureInfo) })) != null)
                    {
                        lineString = (string)toStringMethod.Invoke(obj, new object[] { CultureInfo.InvariantCulture });
                    }
                    else
                    {
                        // Just use the object's ToString() method implementation
                        lineString = obj.ToString();
                    }
                }
            }

            return lineString;
        }

        /// <summary>
        /// Splits the path on dots and resolves one segment at a time. Each segment is looked up
        /// first in additionalProperties for the current object, using that object's own equality,
        /// and then as a public property. For "Resolution.Width", Resolution is read from obj and
        /// Width is read from its value.
        /// </summary>
        private object GetValueByPath(object obj, string path, Dictionary<object, Dictionary<string, object>> additionalProperties)
        {
            if (string.IsNullOrEmpty(path))
            {
                return obj;
            }

            var pathComponents = path.Split('.');
            PropertyInfo prop = null;
            var currObj = obj;

            foreach (var pathComponent in pathComponents)
            {
                // A null intermediate value throws and names the whole path. A null produced by
                // the last segment is returned, and callers treat it as unresolved.
                if (currObj == null)
                {
                    throw new ArgumentException("Value of " + path + " not found on " + obj.GetType().Name + ".");
                }

                // additionalProperties lets a caller attach values to particular instances or
                // override declared properties, without changing their types.
                if (additionalProperties != null && additionalProperties.ContainsKey(currObj) && additionalProperties[currObj].ContainsKey(pathComponent))
                {
                    currObj = additionalProperties[currObj][pathComponent];
                }
                else
                {
                    prop = currObj.GetType().GetRuntimeProperty(pathComponent);

                    if (prop == null)
                    {
                        throw new ArgumentException("Property " + path + " not found on " + obj.GetType().Name + ".");
                    }

                    currObj = prop.GetValue(currObj);
                }
            }

            return currObj;
        }
    }
}
