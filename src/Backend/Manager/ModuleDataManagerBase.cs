/*
 * Abstract layer over ModuleManagerBase that adds a TimestampData property and two abstract launch
 * steps that every concrete subclass must implement.
 */
using Sources.Backend.Common;

namespace Sources.Backend.Manager
{
    public abstract class ModuleDataManagerBase : ModuleManagerBase
    {
        protected ModuleDataManagerBase() : base()
        {
        }

        protected string TimestampData { get; set; }

        public abstract void LaunchInitializationConfigModuleArticle();

        public abstract void LaunchInitializationDataModuleArticle();
    }
}
