/*
 * Caches one owner's column layouts, one per context, and stores them as JSON in a single
 * "Columns" configuration record through the data provider. LoadSavedColumns reads the owner's
 * records and deserializes only the first one. It drops duplicate contexts and saves again if any
 * were removed. With no record, it starts from an empty set. GetColumn loads lazily when nothing
 * is cached. SetColumns replaces one context's entry and saves the whole set. ColumnsOwnerId is
 * the shared state that names the owner on both reads and writes.
 */
using Newtonsoft.Json;
using Pelberia.Baseball.Data.Provider;
using Pelberia.Baseball.Model;
using Pelberia.Baseball.Model.Configurations;
using LanvaLix.Config;
using ApplicationId = LanvaLix.Config.ApplicationId;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace Pelberia.Baseball.Data.Service {
    public class PelberiaColumnsConfigurationDataService : IColumnsConfigurationDataService {
        private IBaseballDataProvider _dataProvider;

        private readonly JsonSerializer _serializer;
        /// <summary>
        /// Holds the in-memory set. Null until the first load or until SetColumns is called with a
        /// null column.
        /// </summary>
        private SavedColumns _savedColumns;


        public PelberiaColumnsConfigurationDataService(IBaseballDataProvider dataProvider) {
            _dataProvider = dataProvider;
            this._serializer = new JsonSerializer();
        }

        #region IColumnsConfigurationDataService implementation

        public string ColumnsOwnerId { get; private set; }

        public void Clear() {
            this.ColumnsOwnerId = null;
        }

        /// <summary>
        /// The owner id is set before the fetch, so a later save of this set is written under that
        /// owner.
        /// </summary>
        public async Task LoadSavedColumns(string ownerId) {
            this.ClearColumns();
            this.ColumnsOwnerId = ownerId;
            var columnsend = await _dataProvider.Configuration.GetByOwner(ApplicationId.BaseballClient, ownerId, "Columns");
            var columns = columnsend as AppStorage[] ?? columnsend.ToArray();

            // With no stored record, the set starts empty and has no Id, so the next save inserts
            // a new record.
            if (columns.IsEmpty()) {
                this.CreateDefaultSavedColumns();
                return;
            }

            using (var stringReader = new System.IO.StringReader(columns[0].Data))
            await using (var jsonReader = new JsonTextReader(stringReader)) {
                this._savedColumns = this._serializer.Deserialize<SavedColumns>(jsonReader);
                // The record's Id is copied onto the set so that saves take the update branch
                // instead of inserting a second record.
                this._savedColumns.Id = (EntityId)columns[0].Id;
                await this.EnsureUniqueColumns();
            }
        }

        public async Task<SavedColumn> GetColumn(SavedColumnContext context) {
            if (this._savedColumns == null) {
                await this.LoadSavedColumns(this.ColumnsOwnerId);
            }

            // FindLast picks the newest entry for the context. A clone is returned, so changes the
            // caller makes reach storage only through SetColumns.
            var column = this._savedColumns?.Columns.FindLast(x => x.Context == context)?.Clone();

            if (column == null) {
                column = new SavedColumn(context);
            }
            return column;
        }

        /// <summary>
        /// Any existing entry for the context is removed before the new one is added, so each
        /// context keeps at most one entry. Every call persists the full set.
        /// </summary>
        public Task SetColumns(SavedColumn column, SavedColumnContext context) {
            if (column == null) {
                this._savedColumns = new SavedColumns();
            }
            else {
                var predicate = new Predicate<SavedColumn>((SavedColumn x) => x.Context == context);
                if (this._savedColumns.Columns.Find(predicate) != null) {
                    this._savedColumns.Columns.Remove(this._savedColumns.Columns.Find(predicate));
                }
            }

            this._savedColumns.Columns.Add(column);

            return SaveSavedColumn(this._savedColumns);
        }

        #endregion IColumnsConfigurationDataService implementation

        /// <summary>
        /// Keeps the last entry of each context, in order of first appearance. For [A1, B, A2] the
        /// result is [A2, B]: the count drops from 3 to 2, so the set is saved back.
        /// </summary>
        private async Task EnsureUniqueColumns() {
            var before = this._savedColumns.Columns.Count;
            var columns = this._savedColumns.Columns.GroupBy(x => new { x.Context }).ToList();

            this._savedColumns.Columns.Clear();

            foreach (var context in columns) {
                this._savedColumns.Columns.Add(context.Last());
            }

            if (this._savedColumns.Columns.Count != before) {
                await SaveSavedColumn(this._savedColumns);
            }
        }

        private async Task SaveSavedColumn(SavedColumns savedColumns) {
            await using (var stringWriter = new System.IO.StringWriter())
            await using (var jsonWriter = new JsonTextWriter(stringWriter)) {

                this._serializer.Serialize(jsonWriter, savedColumns);

                var data = stringWriter.ToString();

                // An empty Id means the set was never stored. After Insert, the Id is read from
                // the inserted record so that later saves can update it.
                if (savedColumns.Id.IsEmpty) {
                    var storageConfig = new AppStorage() { 
                        Appid = ApplicationId.BaseballClient, 
                        Userid = this.ColumnsOwnerId, 
                        Directoryname = "Columns", Data = data
                    };

                    await _dataProvider.Configuration.Insert(new[] { storageConfig });
                    savedColumns.Id = (EntityId)storageConfig.Id;
                }
                else {
                    await _dataProvider.Configuration.Update(
                        new[] { 
                            new AppStorage() { 
                                Id = savedColumns.Id, Iid = savedColumns.Id.Iid, Appid = ApplicationId.BaseballClient, 
                                Userid = this.ColumnsOwnerId, Directoryname = "Columns", Data = data 
                            }
                        });
                    
                }
            }
        }

        private void CreateDefaultSavedColumns() {
            this._savedColumns = new SavedColumns();
        }

        private void ClearColumns() {
            this.ColumnsOwnerId = null;
        }
    }
}
