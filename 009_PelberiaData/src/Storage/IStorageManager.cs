namespace Pelberia.Data.Storage;

/// <summary>
/// A class that handles application storage.
/// </summary>
public interface IStorageManager
{
  /// <summary>
  /// Save data to the desired filename.
  /// </summary>
  /// <param name="fileName">The name of the file.</param>
  /// <param name="data">The data you want to save.</param>
  bool SaveData(string fileName, string data);

  /// <summary>
  /// Retrieve data from the desired file name.
  /// </summary>
  /// <param name="fileName">The name of the file to retrieve the data from.</param>
  string LoadData(string fileName);

  /// <summary>
  /// Determine if the file name exists in application storage.
  /// </summary>
  bool Exists(string fileName);

  /// <summary>
  /// Delete the file in application storage.
  /// </summary>
  void Delete(string fileName);
}
