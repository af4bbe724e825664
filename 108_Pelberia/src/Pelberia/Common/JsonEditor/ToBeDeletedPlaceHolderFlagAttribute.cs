/*
 * Defines an empty attribute with no members, used only as a marker.
 */
using System;
using Component = UnityEngine.Component;
using Debug = UnityEngine.Debug;

namespace Pelberia.Common.JsonEditor {
	public class ToBeDeletedPlaceHolderFlagAttribute : Attribute {
		public ToBeDeletedPlaceHolderFlagAttribute() {}
	}
}
