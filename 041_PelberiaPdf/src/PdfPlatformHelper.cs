/*
 * Converts Avalonia text and drawing objects that come from other backends into Skia-backed ones
 * for PDF output. A single shared instance, Current, lazily holds a Skia render interface and a
 * Skia font manager. Glyph runs are rebuilt with a Skia glyph typeface while that font manager is
 * temporarily bound in AvaloniaLocator, and their private implementation field is then overwritten
 * by reflection. The IsSkiaImpl overloads let callers test which backend produced an object before
 * converting it.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Diagnostics.CodeAnalysis;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Media;
using Avalonia.Media.Imaging;
using Avalonia.Media.TextFormatting;
using Avalonia.Platform;
using Avalonia.Rendering;
using Avalonia.Utilities;
using Avalonia.VisualTree;

namespace Pelberia.Pdf
{
	internal class PdfPlatformHelper
	{
		/// <summary>
		/// Skia render interface, created lazily by GetSkiaPlatform and read directly by
		/// ToSkiaImpl(GlyphRun), so GetSkiaPlatform must run first.
		/// </summary>
		private IPlatformRenderInterface _factory;
		private System.Reflection.FieldInfo _glyphField;
		/// <summary>
		/// Handle to GlyphRun's private _glyphRunImpl field, used to put a Skia implementation into
		/// a rebuilt run.
		/// </summary>
		private System.Reflection.FieldInfo _glyphRunImplPropertyField;

		private FontManager _fontmanager;
		private bool _isFontManagerSkia;
		/// <summary>
		/// Binds this helper's font manager as the FontManager service and returns a disposable
		/// that rebinds the previous one; if it is already bound, the empty disposable means
		/// nothing is restored.
		/// </summary>
		internal IDisposable ForceUsePdfFontManager()
		{
			var old = AvaloniaLocator.Current.GetService<FontManager>();

			// Reading the FontManager property here also initializes _fontmanager, which
			// ToSkiaImpl(GlyphTypeface) reads directly.
			if (old == FontManager)
			{
				return System.Reactive.Disposables.Disposable.Empty;
			}

			AvaloniaLocator.CurrentMutable.Bind<FontManager>().ToConstant(FontManager);
			return System.Reactive.Disposables.Disposable.Create(() =>
			{
				AvaloniaLocator.CurrentMutable.Bind<FontManager>().ToConstant(old);
			});

		}
		/// <summary>
		/// On first read, reuses the current font manager if its platform implementation is Skia
		/// (recording this in _isFontManagerSkia); otherwise it builds a separate manager on a new
		/// Skia FontManagerImpl.
		/// </summary>
		private FontManager FontManager
		{
			get
			{
				if (_fontmanager == null)
				{

					if (IsSkiaImpl(FontManager.Current.PlatformImpl))
					{
						_fontmanager = FontManager.Current;
						_isFontManagerSkia = true;
					}
					else
						_fontmanager = new FontManager(new Avalonia.Skia.FontManagerImpl());
				}

				return _fontmanager;
			}
		}
		private HashSet<Typeface> _cachedTypefaces = new();
		/// <summary>
		/// Resolves the private fields once; construction fails if GlyphRun has no _glyphRunImpl
		/// field.
		/// </summary>
		public PdfPlatformHelper()
		{

			_glyphField = typeof(Typeface).GetField("_glyphTypeface",
			 System.Reflection.BindingFlags.Instance |
			 System.Reflection.BindingFlags.NonPublic);

			_glyphRunImplPropertyField = typeof(GlyphRun).GetField("_glyphRunImpl",
			 System.Reflection.BindingFlags.Instance |
			 System.Reflection.BindingFlags.NonPublic);

			if (_glyphRunImplPropertyField == null)
			{
				throw new Exception("Make some work and check how to set _glyphRunImpl, probably avalonia has changed something!");
			}

		}

		public static PdfPlatformHelper Current { get; set; } = new PdfPlatformHelper();

		public IPlatformRenderInterface GetSkiaPlatform()
		{
			return _factory ?? (_factory = Create());
		}

		/// <summary>
		/// Builds a new Typeface on each call; note that the constructor takes style before weight.
		/// </summary>
		public Typeface GetOrAddTypeface(FontFamily fontFamily, FontWeight fontWeight = FontWeight.Normal, FontStyle fontStyle = FontStyle.Normal)
		{
			return new Typeface(fontFamily, fontStyle, fontWeight);
		}

		public Typeface ToSkiaImpl(Typeface typeface)
		{
			return GetOrAddTypeface(typeface.FontFamily, typeface.Weight, typeface.Style);
		}

		public GlyphTypeface ToSkiaImpl(GlyphTypeface typeface)
		{
			// The cast requires a Direct2D glyph typeface. The lookup key is the first DirectWrite
			// family name with its style and weight, resolved through _fontmanager, so the
			// FontManager property must already have been read.
			var dwTypeface = ((Avalonia.Direct2D1.Media.GlyphTypefaceImpl)typeface.PlatformImpl);
			var typefaceToFind = new Typeface(dwTypeface.DWFont.FontFamily.FamilyNames.GetString(0), dwTypeface.DWFont.Style, dwTypeface.DWFont.Weight);
			return _fontmanager.GetOrAddGlyphTypeface(typefaceToFind);
		}

		public bool IsSkiaImpl(IGlyphTypefaceImpl glyphTypeface)
		{
			return glyphTypeface is Avalonia.Skia.GlyphTypefaceImpl;
		}

		public bool IsSkiaImpl(GlyphRun run)
		{
			return run.GlyphRunImpl is Avalonia.Skia.GlyphRunImpl;
		}

		public GlyphRun ToSkiaImpl(GlyphRun glyphRun)
		{
			// Keeps the PDF font manager bound while the new glyph run is constructed, and
			// restores the previous binding on exit.
			using (Current.ForceUsePdfFontManager())
			{
				var newGlyphRun = new GlyphRun(Current.ToSkiaImpl(glyphRun.GlyphTypeface), glyphRun.FontRenderingEmSize, glyphRun.GlyphIndices, glyphRun.GlyphAdvances, glyphRun.GlyphOffsets, glyphRun.Characters, glyphRun.GlyphClusters, glyphRun.BiDiLevel);
				// The Skia implementation is created from the rebuilt run and written into its
				// private field, replacing whatever the constructor set.
				var impl = _factory.CreateGlyphRun(newGlyphRun, out _);
				_glyphRunImplPropertyField.SetValue(newGlyphRun, impl);
				return newGlyphRun;
			}
		}

		private IPlatformRenderInterface Create()
		{
			return new Avalonia.Skia.PlatformRenderInterface(null);
		}

		public bool IsSkiaImpl(IFontManagerImpl fontmanager)
		{
			return fontmanager is Avalonia.Skia.FontManagerImpl;
		}

		public bool IsSkiaImpl(IFormattedTextImpl fmtText)
		{
			return fmtText is Avalonia.Skia.FormattedTextImpl;
		}

		public bool IsSkiaImpl(IGeometryImpl geometry)
		{
			return geometry is Avalonia.Skia.GeometryImpl;
		}

		public bool IsSkiaImpl(IRef<IBitmapImpl> impl)
		{
			// A bitmap counts as Skia only if it is an immutable or a writeable Skia bitmap.
			return impl.Item is Avalonia.Skia.ImmutableBitmap || impl.Item is Avalonia.Skia.WriteableBitmapImpl;
		}

		public Avalonia.Skia.ISkiaDrawingContextImpl CreateDrawingContext(Avalonia.Skia.DrawingContextImpl.CreateInfo createInfo)
		{
			// An empty disposables array means the context disposes no extra resources along with
			// itself.
			var impl = new Avalonia.Skia.DrawingContextImpl(createInfo, Array.Empty<IDisposable>());
			return impl;


		}

		public IFormattedTextImpl CreateFromDirect2d(IFormattedTextImpl text)
		{

			var d2d1FormattedText = ((Avalonia.Direct2D1.Media.FormattedTextImpl)text);
			var textLayout = d2d1FormattedText.TextLayout;

			var family = new FontFamily(textLayout.FontFamilyName);
			var typeface = new Typeface(family, textLayout.FontStyle, textLayout.FontWeight);
			var fontSize = textLayout.FontSize;
			// Leading maps to Left and Center to Center; every other DirectWrite alignment, such
			// as Trailing or Justified, becomes Right.
			var align = textLayout.TextAlignment == SharpDX.DirectWrite.TextAlignment.Leading
				? TextAlignment.Left :
				textLayout.TextAlignment == SharpDX.DirectWrite.TextAlignment.Center
				? TextAlignment.Center : TextAlignment.Right;

			// Only NoWrap is kept; every other wrapping mode becomes Wrap.
			var wrapping = textLayout.WordWrapping == SharpDX.DirectWrite.WordWrapping.NoWrap
				? TextWrapping.NoWrap : TextWrapping.Wrap;

			// An IPdfFactory must be registered in AvaloniaLocator, and the text is rebuilt with
			// the original text and constraint.
			var fmtText = AvaloniaLocator.Current.GetService<IPdfFactory>().CreateFormattedText(text.Text, typeface,
				fontSize, align, wrapping, text.Constraint);

			return fmtText.PlatformImpl;
		}
	}
}
