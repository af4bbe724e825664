/*
 * Pairs a content type with its sprite in a form editable in the Inspector.
 */
using System;
using UnityEngine;
using BelvoTo.ContentSystem;

[Serializable]
public class IconTypePair
{
    public ContentType Type;
    public Sprite Icon;
}
