/*
 * Options holding a list of key-to-customer-edit copy targets, written to JSON even when null,
 * with a Clone that gives the copy a list of its own.
 */
using Newtonsoft.Json;
using Pelberia.Controls.Extensions;
using Pelberia.Editor.Model.Configuration;

namespace Pelberia.Editor.Model.Configuration;

public class CustomActionKeyOptions : OptionsBase<CustomActionKeyOptions> {
    [JsonProperty(DefaultValueHandling = DefaultValueHandling.Include)]
    public List<CustomerEditCopyTarget> CustomerEditCopyTargetList { get; set; }

    public override object Clone() {
        var re = (CustomActionKeyOptions)base.Clone();
        if (CustomerEditCopyTargetList != null) {
            // `with { }` copies each record, so changing the clone's list or entries never touches
            // the original's.
            re.CustomerEditCopyTargetList = new List<CustomerEditCopyTarget>(CustomerEditCopyTargetList.Select(i => i with { }));
        }
        return re;
    }
}
