// The strongly typed resource class of the baserunner option names (one string per BaserunnersOption
// name), in the shape of the other resource designers of the baseball resources; its callers read it
// through ResourceManager.
namespace Pelberia.Baseball.Resources.Core {

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public class Baserunners {

        private static global::System.Resources.ResourceManager resourceMan;

        internal Baserunners() {
        }

        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if ((resourceMan == null)) {
                    resourceMan = new global::System.Resources.ResourceManager("Pelberia.Baseball.Resources.Core.Baserunners", typeof(Baserunners).Assembly);
                }
                return resourceMan;
            }
        }
    }
}
