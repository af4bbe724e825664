using ObjCRuntime;
using Foundation;
using CoreFoundation;
using CoreGraphics;

namespace Sparkle {
	// @interface SUCodeSigningVerifier : NSObject
	[BaseType (typeof (NSObject))]
	interface SUCodeSigningVerifier {
		// +(BOOL)bundleAtURLIsCodeSigned:(NSURL * _Nonnull)bundlePath;
		[Static]
		[Export ("bundleAtURLIsCodeSigned:")]
		bool BundleAtURLIsCodeSigned (NSUrl bundlePath);

		// +(BOOL)codeSignatureAtBundleURL:(NSURL * _Nonnull)oldBundlePath matchesSignatureAtBundleURL:(NSURL * _Nonnull)newBundlePath error:(NSError * _Nullable * _Nullable)error;
		[Static]
		[Export ("codeSignatureAtBundleURL:matchesSignatureAtBundleURL:error:")]
		bool CodeSignatureAtBundleURL (NSUrl oldBundlePath, NSUrl newBundlePath, out NSError error);

		// +(NSDictionary * _Nullable)codeSignatureInfoAtBundleURL:(NSURL * _Nonnull)bundlePath;
		[Static]
		[Export ("codeSignatureInfoAtBundleURL:")]
		[return: NullAllowed]
		NSDictionary CodeSignatureInfoAtBundleURL (NSUrl bundlePath);

		// +(BOOL)codeSignatureIsValidAtBundleURL:(NSURL * _Nonnull)bundlePath error:(NSError * _Nullable * _Nullable)error;
		[Static]
		[Export ("codeSignatureIsValidAtBundleURL:error:")]
		bool CodeSignatureIsValidAtBundleURL (NSUrl bundlePath, out NSError error);
	}

	// @interface SUStandardVersionComparator : NSObject <SUVersionComparison>
	[BaseType (typeof (NSObject), Name="SUStandardVersionComparator")]
	interface SUStandardVersionComparator : ISUVersionComparison {
		// @property (readonly, nonatomic, class) SUStandardVersionComparator * _Nonnull defaultComparator;
		[Static]
		[Export ("defaultComparator")]
		SUStandardVersionComparator DefaultComparator { get; }

		// -(NSComparisonResult)compareVersion:(NSString * _Nonnull)versionA toVersion:(NSString * _Nonnull)versionB;
		[Export ("compareVersion:toVersion:")]
		NSComparisonResult CompareVersion (string versionA, string versionB);
	}
}
