/*
 * Tracks which texture one renderer submesh should show and applies it asynchronously.
 * UpdateWithImageConfig records a revert action and resolves the configured file into TextureName.
 * Apply then compares TextureName with the loaded and loading names and chooses one path: restore
 * the original material, reuse a texture that is waiting to be destroyed, or start a load that it
 * does not await. A replaced texture goes into a pending-destruction dictionary and is destroyed
 * after two seconds unless Apply takes it back first. LoadTokenSource and LoadingTextureFileName
 * describe the one load in flight, and a later Apply cancels it.
 */
using Microsoft.MixedReality.Toolkit;
using Microsoft.MixedReality.Toolkit.UI;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;
using BelvoTo.ContentSystem.DataManagement;

namespace Pelberia.Common.Procedures
{

  public class MaterialState
  {
    public GameObject RendererHolder;
    /// <summary>
    /// Stays -1 unless a caller assigns it; ProcedureStateCache assigns the submesh when it creates
    /// an entry.
    /// </summary>
    public int SubmeshIndex = -1;
    public string TargetName;

    /// <summary>
    /// Desired texture. Null means none, a name starting with ":" is a special marker, and any
    /// other value is an image name passed to the localized loader.
    /// </summary>
    public string TextureName;

    /// <summary>
    /// The texture currently set on the submesh and the name it was loaded under. Apply treats a
    /// matching name as already done.
    /// </summary>
    public Texture2D LoadedTexture;
    public string LoadedTextureFileName;

    /// <summary>
    /// Describe the load in flight. AbortLoading clears both together, and the load's own finally
    /// block clears them if they still belong to it.
    /// </summary>
    public string LoadingTextureFileName;
    public CancellationTokenSource LoadTokenSource;

    public ImageController ImageController;

    /// <summary>
    /// Keyed by texture name. Each entry holds a texture waiting out its destroy delay, plus the
    /// token that cancels that destruction so Apply can reuse the texture.
    /// </summary>
    private readonly Dictionary<string, (Texture2D texture, CancellationTokenSource cancellationTokenSource)> _texturesToBeDestroyed = new();

    /// <summary>
    /// Returns false without recording anything when the holder has no Renderer or no material can
    /// be prepared. Otherwise it adds the revert action before TextureName changes. Names starting
    /// with ":" are stored as they are; any other name is looked up as a UID, and an unknown UID
    /// leaves TextureName null.
    /// </summary>
    public bool UpdateWithImageConfig(ImageConfigurationAction configurationAction, RevertRecord revertRecord, ProcedurePlayer player)
    {
      if (RendererHolder.GetComponent<Renderer>() == null)
      {
        return false;
      }

      ImageController = ImageController.Setup(RendererHolder, configurationAction, player, false);
      var material = ImageController.PrepareMaterialForTexture(SubmeshIndex);
      if (material == null)
      {
        return false;
      }

      var revertAction = new RevertImageConfigurationAction(this, material);
      revertRecord.RollbackActions.Add(revertAction);

      if (configurationAction.FileName.StartsWith(":"))
      {
        TextureName = configurationAction.FileName;
      }
      else
      {
        var content = player.GetObjectByUID<ImageContentConfiguration>(configurationAction.FileName, IDClass.F_File, out _);
        TextureName = content?.FileName;
      }

      return true;
    }

    /// <summary>
    /// Returns null on success or when nothing needs doing, otherwise a message for the caller to
    /// log. Loads started here finish later, so a null result does not mean the texture is already
    /// visible.
    /// </summary>
    public async Task<string> Apply(ProcedurePlayer player)
    {
      // Safety check
      if (this.RendererHolder == null)
      {
        Debug.LogError("[MaterialState] RendererHolder is null. Cannot apply material.");
        return $"RendererHolder is null. Cannot apply material.";
      }

      if (RendererHolder.GetComponent<Renderer>() == null)
      {
        return $"No renderer to apply changes to";
      }

      try
      {
        ImageController = RendererHolder.EnsureComponent<ImageController>();
      }
      catch (System.Exception e)
      {
        Debug.LogError($"[MaterialState] Failed to get or add ImageController: {e}");
        return $"Could not access ImageController.";
      }

      // No texture wanted: cancel any load and hand the current texture to delayed destruction.
      if (TextureName == null)
      {
        AbortLoading();
        ClearLoadedTextureDelayed();
        return null;
      }

      // Only ":Original" is recognised; it restores the renderer's earlier material for this
      // submesh.
      if (TextureName.StartsWith(":"))
      {
        AbortLoading();
        ClearLoadedTextureDelayed();
        if (TextureName == ":Original")
        {
          ImageController.ResetToOldMaterial(TargetName, SubmeshIndex);
        }
        else
        {
          Debug.LogError("Unknown special texture name: " + TextureName);
        }
        return null;
      }

      // The texture is already showing, so any load of another name is abandoned.
      if (TextureName == LoadedTextureFileName)
      {
        AbortLoading();
        return null;
      }

      // The same name is already loading; starting a second load would race the first.
      if (TextureName == LoadingTextureFileName)
      {
        return null;
      }

      // When changing between textures online a lot it sometimes happens the the new image texture is loaded while the old texture is still set.
      // In doubt we don't even need to load it if it is in the _texturesToBeDestroyed list, but something we need to hold longer
      if (_texturesToBeDestroyed.TryGetValue(TextureName, out var tbd))
      {
        // Cancelling the delay token makes ClearLoadedTextureDelayed exit through
        // TaskCanceledException without destroying the texture. That path does not remove the
        // entry, so it is removed here.
        tbd.cancellationTokenSource.Cancel();
        _texturesToBeDestroyed.Remove(TextureName);
        AbortLoading();
        ClearLoadedTextureDelayed();
        SetTexture(TextureName, tbd.texture);
        return null;
      }

      AbortLoading();

      var (found, path) = player.LocalizedLoader.GetImagePath(TextureName);
      if (!found)
      {
        Debug.LogWarning("[MaterialState] Could not find image with name: " + TextureName);
        return "[MaterialState] Could not find image with name: " + TextureName;
      }

      // Not awaited, so Apply returns before the image arrives.
      LoadImageWithoutWaitingAsync(path);
      return null;
    }

    /// <summary>
    /// Declared async void, so every exception is caught inside. The token and name are copied into
    /// locals so the method can tell when a later Apply has replaced the fields.
    /// </summary>
    private async void LoadImageWithoutWaitingAsync(string filePath)
    {
      try
      {
        var localTokenSource = LoadTokenSource = new CancellationTokenSource();
        var localName = LoadingTextureFileName = TextureName;

        bool success;
        Texture2D texture;
        try
        {
          (success, texture) = await filePath.LoadImageAsync(localTokenSource.Token);
        }
        catch (System.Exception e)
        {
          Debug.LogError($"[MaterialState] Exception during image load: {e}");
          return;
        }
        finally
        {
          // Clears the shared fields only if they still refer to this load, since a newer load may
          // have taken them over.
          if (LoadTokenSource == localTokenSource)
            LoadTokenSource = null;

          if (LoadingTextureFileName == localName)
            LoadingTextureFileName = null;
        }

        // A cancelled load discards its texture because a newer request has taken over.
        if (localTokenSource.IsCancellationRequested)
        {
          if (texture != null)
            Object.Destroy(texture);
          return;
        }

        if (!success || texture == null)
        {
          Debug.LogError("[MaterialState] Could not load image " + localName);
          return;
        }

        // The old texture moves to delayed destruction before the new one is set.
        ClearLoadedTextureDelayed();
        SetTexture(localName, texture);
      }
      catch (System.Exception e)
      {
        Debug.LogException(e);
      }
    }

    /// <summary>
    /// Stores the name and texture before setting them. If ImageController throws, the error is
    /// logged but the fields still point at the new texture.
    /// </summary>
    private void SetTexture(string localName, Texture2D texture)
    {
      LoadedTextureFileName = localName;
      LoadedTexture = texture;
      try
      {
        ImageController.SetTexture(SubmeshIndex, texture, false);
      }
      catch (System.Exception e)
      {
        Debug.LogError($"[MaterialState] Failed to set texture on ImageController: {e}");
      }
    }

    /// <summary>
    /// Moves LoadedTexture into _texturesToBeDestroyed, clears the loaded fields at once, and
    /// destroys the texture after 2000 ms unless Apply cancels its token. Example: switching A to B
    /// and back to A within two seconds finds A in the dictionary and shows it again without
    /// reloading.
    /// </summary>
    private async void ClearLoadedTextureDelayed()
    {
      if (LoadedTexture == null)
      {
        LoadedTextureFileName = null;
        return;
      }

      var cancellationTokenSource = new CancellationTokenSource();
      var localTextureFileName = LoadedTextureFileName;
      try
      {
        var localTexture = LoadedTexture;
        _texturesToBeDestroyed.Add(localTextureFileName, (localTexture, cancellationTokenSource));

        LoadedTexture = null;
        LoadedTextureFileName = null;

        var token = cancellationTokenSource.Token;
        await Task.Delay(2000, token);

        if (localTexture != null)
        {
          // This could be in a pipeline that could still use this texture at the moment, but we expect that the 2 seconds delay is enough.
          // If we do run into issues here then we will have to check all references or have a pipeline listener.
          Object.Destroy(localTexture);
        }

        // Removed here only on normal completion; after a cancellation, the code that cancelled
        // removes the entry.
        _texturesToBeDestroyed.Remove(localTextureFileName);
      }
      catch (TaskCanceledException)
      {
        // Expected cancellation due to token triggering—safe to ignore or log if desired
      }
      catch (System.Exception e)
      {
        _texturesToBeDestroyed.Remove(localTextureFileName);
        Debug.LogException(e);
      }
    }

    /// <summary>
    /// Cancelling makes the awaiting load discard its result when it resumes.
    /// </summary>
    private void AbortLoading()
    {
      if (LoadTokenSource != null)
      {
        LoadTokenSource.Cancel();
        LoadTokenSource = null;
        LoadingTextureFileName = null;
      }
    }
  }
}
