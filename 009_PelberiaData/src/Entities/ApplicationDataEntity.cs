/*
 * Wraps an AppStorage record as a persistable entity whose identity, and so its inherited equality
 * and hash, is the Name.
 */
using LanvaLix.Config;

namespace Pelberia.Data.Entities
{
    public class ApplicationDataEntity : BaseDataEntity
    {
        public override string Id => Name;

        

        public string AppStorageId { get; set; }
        public string Name { get; set; }
        public string Data { get; set; }

        /// <summary>
        /// With a null entity, AppStorageId becomes null and Data an empty string.
        /// </summary>
        public static ApplicationDataEntity From(string name, AppStorage entity)
        {
            return new ApplicationDataEntity
            {
                AppStorageId = entity?.Id,
                Name = name,
                Data = entity?.Data ?? string.Empty,
            };
        }

		public override string GetDescriptor()
		{
            return $"Name: '{Name}'";
		}
	}
}
