using System;

using CoreFoundation;
using Foundation;
using ObjCRuntime;
using AppKit;

namespace Sparkle
{
	// @interface SUAppcast : NSObject
	[BaseType (typeof (NSObject))]
	interface SUAppcast
	{
		// -(void)fetchAppcastFromURL:(NSURL * _Nonnull)url inBackground:(BOOL)bg completionBlock:(void (^ _Nonnull)(NSError * _Nullable))err;
		[Export ("fetchAppcastFromURL:inBackground:completionBlock:")]
		void FetchAppcastFromURL (NSUrl url, bool bg, [BlockCallback] Action<NSError> err);

		// @property (copy, nonatomic) NSArray * _Nonnull items;
		[Export ("items", ArgumentSemantic.Copy)]
		NSObject [] Items { get; }

		// @property (copy, nonatomic) NSDictionary<NSString *,NSString *> * _Nullable httpHeaders;
		[NullAllowed, Export ("httpHeaders", ArgumentSemantic.Copy)]
		NSDictionary<NSString, NSString> HttpHeaders { get; set; }

		// @property (copy, nonatomic) NSString * _Nullable userAgentString;
		[NullAllowed, Export ("userAgentString")]
		string UserAgentString { get; set; }

		// -(SUAppcast * _Nonnull)copyWithoutDeltaUpdates __attribute__((warn_unused_result));
		[Export ("copyWithoutDeltaUpdates")]
		SUAppcast CopyWithoutDeltaUpdates { get; }
	}
}
