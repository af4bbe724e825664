/*
 * Serves as the base for models that wrap a GenericItem: Name and Id pass straight to the item,
 * and extra fields go to its Extended dictionary through the inherited helpers.
 */
using LanvaLix.Editor;
using System.Collections.Generic;

namespace Pelberia.Data
{
        public abstract class GenericModelBase : ExtendedModelBase
        {
            protected override IDictionary<string, object> ExtendedDataSource => Data.Extended;

            public GenericItem Data { get; }

            public string Name { get => Data.Name; set => Data.Name = value; }

            public string Id { get => Data.Id; set => Data.Id = value; }

            protected GenericModelBase(GenericItem genericItem)
            {
                Data = genericItem;

                // A non-null Extended lets the setters add keys. A null genericItem throws here.
                if (Data.Extended == null)
                {
                    Data.Extended = new Dictionary<string, object>();
                }
            }

        }
}
