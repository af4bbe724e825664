/*
 * Turns any object into a short audit text by testing its type against a fixed list and reading a
 * few identifying fields; it is an extension on object, so every value in this assembly can call
 * it.
 */
using LanvaLix.Assets;
using LanvaLix.Config;
using LanvaLix.Editor;
using LanvaLix.Tagging;
using System;

namespace Pelberia.Data.OfflineSupport.Audit
{
    using Asset = LanvaLix.Assets.Asset;
    internal static class DataEntityAuditLogDescriptor
    {
        internal static string GetDescriptor(this object entity)
        {
            // Checks run top to bottom and the first match wins, so a type matching two branches
            // takes the earlier one.
            if (entity is Asset)
            {
                var asset = entity as Asset;
                return $"Name: '{asset.Name}' AssetId: '{asset.AssetId}'";
            }
            else if (entity is LocalCaptureEvent)
            {
                var ce = entity as LocalCaptureEvent;
                return $"Sport: '{ce.Sport?.Name}'";
            }else if(entity is CustomerEdit)
            {
                var edit = entity as CustomerEdit;
                return $"Title: '{edit.Title}' Type: '{edit.EditType}' Clips: '{edit.ClipCount}'";
            }
            else if (entity is TextOverlay)
            {
                var overlay = entity as TextOverlay;
                return $"ClipId: '{overlay.Clip?.Id}'";
            }else if(entity is TaggingTemplate)
            {
                var tt = entity as TaggingTemplate;
                return $"Title: '{tt.Title}'";
            }
            else if( entity is EventTag)
            {
                var et = entity as EventTag;
                return $"EventId: '{et.Event?.Id}' Text: '{et.Text}'";
            }
            else if(entity is IDataEntity)
            {
                return (entity as IDataEntity).GetDescriptor();
            }

            // Null and unrecognised types fall through every test and yield an empty string.
            return string.Empty;
        }
    }
}
