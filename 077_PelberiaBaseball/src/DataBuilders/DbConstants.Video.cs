/*
 * Holds video identifiers and the lookups that convert camera angles between the VideoCameraAngle
 * enum, string ids, numeric iids and display names. Angles keeps one dictionary from enum to id
 * and a private mirror from id to enum, which GetId and GetNameById read. Names go through
 * VideoAngles.GetName and GetEnum. GetAngleByIid uses no table and derives the enum by arithmetic.
 * Angle names may end in "(Away)" or "(Home)", and the last three helpers test for and strip those
 * endings.
 */
using System;
using System.Collections.Generic;
using Pelberia.Baseball.Model;
using Pelberia.Baseball.Model.Games;

namespace Pelberia.Baseball.DataBuilders
{
    public static partial class DbConstants
    {
        public static class Video
        {
            /// <summary>
            /// Static readonly rather than const, because Guid.ToString runs at run time and is not
            /// a compile-time constant.
            /// </summary>
            public static readonly string NoVideoAssetId = Guid.Empty.ToString();

            /// <summary>
            /// Exact suffixes checked by IsAway, IsHome and GetOriginalAngleName; they include the
            /// parentheses but no leading space.
            /// </summary>
            private const string AwayAnglePostfix = "(Away)";
            private const string HomeAnglePostfix = "(Home)";

            public static class Angles
            {
                /// <summary>
                /// VideoCameraAngle.Unknown has no entry in AngleIdByEnum, so GetId for it returns
                /// EntityId.Empty, and GetAngleById falls back to Unknown for any id it does not
                /// know.
                /// </summary>
                public static readonly VideoAngle Unknown = new VideoAngle(string.Empty, 0, VideoAngles.GetName(VideoCameraAngle.Unknown), VideoCameraAngle.Unknown);

                /// <summary>
                /// Must stay above both dictionaries. Static field initializers run in textual
                /// order and both maps read AsLogged.Id, so moving this line below them would make
                /// them read AsLogged before it is assigned.
                /// </summary>
                public static readonly VideoAngle AsLogged = new VideoAngle("5b10690c4945cf6a41f31da4", 0, VideoAngles.GetName(VideoCameraAngle.AsLogged), VideoCameraAngle.AsLogged);

                /// <summary>
                /// Every pair here appears reversed in AngleEnumById. The two maps are kept in step
                /// by hand, so a new angle must be added to both, or the lookup works in one
                /// direction only. A repeated key in either initializer throws while the class is
                /// being initialized, and every member of Angles then fails with a
                /// TypeInitializationException.
                /// </summary>
                public static readonly IReadOnlyDictionary<VideoCameraAngle, string> AngleIdByEnum =
                    new Dictionary<VideoCameraAngle, string>
                    {
                        {VideoCameraAngle.AsLogged, AsLogged.Id},
                        {VideoCameraAngle.RoverBeyondOutfield, "580f763e6b3ec61a6cc3e0a2"},
                        {VideoCameraAngle.Press, "580f763e6b3ec61a6cc3e0a3"},
                        {VideoCameraAngle.PressMinor, "580f763e6b3ec61a6cc3e0a4"},
                        {VideoCameraAngle.ThirdBase, "580f763e6b3ec61a6cc3e0a5"},
                        {VideoCameraAngle.ThirdBaseCompression, "580f763e6b3ec61a6cc3e0a6"},
                        {VideoCameraAngle.ThirdBaseCrop, "580f763e6b3ec61a6cc3e0a7"},
                        {VideoCameraAngle.FirstBase, "580f763e6b3ec61a6cc3e0a8"},
                        {VideoCameraAngle.FirstBaseCompression, "580f763e6b3ec61a6cc3e0a9"},
                        {VideoCameraAngle.ThirdBaseCrop2, "580f763e6b3ec61a6cc3e0aa"},
                        {VideoCameraAngle.ThirdBaseCrop3, "580f763e6b3ec61a6cc3e0ab"},
                        {VideoCameraAngle.TurnFilming, "580f763e6b3ec61a6cc3e0ad"},
                        {VideoCameraAngle.Plate, "580f763e6b3ec61a6cc3e0ae"},
                        {VideoCameraAngle.PressPointOfView, "580f763e6b3ec61a6cc3e0af"},
                        {VideoCameraAngle.Behind, "580f763e6b3ec61a6cc3e0b0"},
                        {VideoCameraAngle.PlateMinor, "580f763e6b3ec61a6cc3e0ac"},
                        {VideoCameraAngle.ThirdBaseOtherSide, "580f763e6b3ec61a6cc3e0b1"},
                        {VideoCameraAngle.PressPlateOrIn, "580f763e6b3ec61a6cc3e0b2"},
                        {VideoCameraAngle.Center, "62b5e50b314311fbc0415d05"},
                        {VideoCameraAngle.BehindRight, "62b5e50c314311fbc0416186"},
                        {VideoCameraAngle.BehindLeft, "62b5e50c314311fbc041662d"},
                        {VideoCameraAngle.CenterFieldRight, "62b5e50c314311fbc0416b57"},
                        {VideoCameraAngle.CenterFieldLeft, "62b5e50c314311fbc0417074"},
                        {VideoCameraAngle.LeftRightOfPlate, "62b5e50c314311fbc04175be"},
                        {VideoCameraAngle.CenterFieldExtra, "62b5e50d314311fbc0417ae1"},
                        {VideoCameraAngle.ExtraBehindRight, "62b5e50d314311fbc0417fc8"},
                        {VideoCameraAngle.ExtraCenterFieldRight, "62b5e50d314311fbc0418486"},
                        {VideoCameraAngle.ExtraBehindLeft, "62b5e50d314311fbc04188a0"},
                        {VideoCameraAngle.ExtraCenterFieldLeft, "62b5e50d314311fbc0418d0f"},
                        {VideoCameraAngle.ExtraLeftRightOfPlate, "62b5e50e314311fbc04190d8"},
                        {VideoCameraAngle.ExtraInfieldBehindRight, "62b5e50e314311fbc04194fb"},
                        {VideoCameraAngle.ExtraSlingShot, "62b5e50e314311fbc0419929"},
                        {VideoCameraAngle.ExtraInfieldBehindLeft, "62b5e50e314311fbc0419d26"},
                        {VideoCameraAngle.ExtraThirdBaseInfield, "62b5e50e314311fbc041a092"},
                        {VideoCameraAngle.ExtraCenterFieldInfieldPropBehind, "62b5e50e314311fbc041a436"},
                        {VideoCameraAngle.ExtraFirstBaseInfield, "62b5e50f314311fbc041a8a4"},
                        {VideoCameraAngle.ExtraCenterFieldInfieldPropBehindSecondString, "62b5e50f314311fbc041aca6"},
                        {VideoCameraAngle.ExtraCenterFieldInfieldCloseBehindSecondString, "62b5e50f314311fbc041afe1"},
                        {VideoCameraAngle.ExtraBehindLeftSplitSquare, "62b5e50f314311fbc041b407"},
                        {VideoCameraAngle.ExtraBehindOcFd, "62b5e50f314311fbc041b822"},
                        {VideoCameraAngle.ExtraBehindLfRfSplitSquare, "62b5e510314311fbc041bcbc"},
                        {VideoCameraAngle.ExtraSpareInfield, "62b5e510314311fbc041c02c"},
                        {VideoCameraAngle.ExtraOf, "62b5e510314311fbc041c31a"},
                        {VideoCameraAngle.ExtraCenterFieldInfieldPropOftShortStop, "62b5e510314311fbc041c58a"},
                        {VideoCameraAngle.ExtraCenterFieldInfieldPropOftCenterField, "62b5e510314311fbc041c722"},
                        {VideoCameraAngle.ExtraOfBuildingWindowBehindLeft, "62b5e511314311fbc041c8d6"},
                        {VideoCameraAngle.ExtraSpareInfield2, "62b5e511314311fbc041ca64"},
                        {VideoCameraAngle.ExtraOfBehindRight, "62b5e511314311fbc041cc5c"},
                        {VideoCameraAngle.ExtraInfieldOfBehindSplitSquare, "62b5e511314311fbc041cdf8"},
                        {VideoCameraAngle.ExtraSpareInfield3, "62b5e511314311fbc041cf6b"},
                        {VideoCameraAngle.ExtraCenterField2, "62b5e512314311fbc041d193"},
                        {VideoCameraAngle.ExtraOfBehindLeftSt, "62b5e512314311fbc041d31b"},
                        {VideoCameraAngle.ExtraOfBehindRightSt, "62b5e512314311fbc041d419"},
                        {VideoCameraAngle.ExtraOfBehindLeftMinor, "62b5e512314311fbc041d5b3"},
                        {VideoCameraAngle.ExtraOfBehindRightMinor, "62b5e512314311fbc041d723"},
                        {VideoCameraAngle.ExtraOfBehindLeftSplitSquareFourBox, "62b5e512314311fbc041d86d"},
                        {VideoCameraAngle.ExtraSpareOf, "62b5e513314311fbc041db5f"},
                        {VideoCameraAngle.ExtraSpareOf2, "62b5e513314311fbc041de24"}
                    };

                /// <summary>
                /// Private and mutable, but only GetAngleById reads it, so code outside Angles
                /// cannot change the reverse lookup.
                /// </summary>
                private static readonly
                    Dictionary<string, VideoCameraAngle> AngleEnumById = new Dictionary<string, VideoCameraAngle>
                    {
                        {AsLogged.Id, VideoCameraAngle.AsLogged},
                        {"580f763e6b3ec61a6cc3e0a2", VideoCameraAngle.RoverBeyondOutfield},
                        {"580f763e6b3ec61a6cc3e0a3", VideoCameraAngle.Press},
                        {"580f763e6b3ec61a6cc3e0a4", VideoCameraAngle.PressMinor},
                        {"580f763e6b3ec61a6cc3e0a5", VideoCameraAngle.ThirdBase},
                        {"580f763e6b3ec61a6cc3e0a6", VideoCameraAngle.ThirdBaseCompression},
                        {"580f763e6b3ec61a6cc3e0a7", VideoCameraAngle.ThirdBaseCrop},
                        {"580f763e6b3ec61a6cc3e0a8", VideoCameraAngle.FirstBase},
                        {"580f763e6b3ec61a6cc3e0a9", VideoCameraAngle.FirstBaseCompression},
                        {"580f763e6b3ec61a6cc3e0aa", VideoCameraAngle.ThirdBaseCrop2},
                        {"580f763e6b3ec61a6cc3e0ab", VideoCameraAngle.ThirdBaseCrop3},
                        {"580f763e6b3ec61a6cc3e0ad", VideoCameraAngle.TurnFilming},
                        {"580f763e6b3ec61a6cc3e0ae", VideoCameraAngle.Plate},
                        {"580f763e6b3ec61a6cc3e0af", VideoCameraAngle.PressPointOfView},
                        {"580f763e6b3ec61a6cc3e0b0", VideoCameraAngle.Behind},
                        {"580f763e6b3ec61a6cc3e0ac", VideoCameraAngle.PlateMinor},
                        {"580f763e6b3ec61a6cc3e0b1", VideoCameraAngle.ThirdBaseOtherSide},
                        {"580f763e6b3ec61a6cc3e0b2", VideoCameraAngle.PressPlateOrIn},
                        {"62b5e50b314311fbc0415d05", VideoCameraAngle.Center},
                        {"62b5e50c314311fbc0416186", VideoCameraAngle.BehindRight},
                        {"62b5e50c314311fbc041662d", VideoCameraAngle.BehindLeft},
                        {"62b5e50c314311fbc0416b57", VideoCameraAngle.CenterFieldRight},
                        {"62b5e50c314311fbc0417074", VideoCameraAngle.CenterFieldLeft},
                        {"62b5e50c314311fbc04175be", VideoCameraAngle.LeftRightOfPlate},
                        {"62b5e50d314311fbc0417ae1", VideoCameraAngle.CenterFieldExtra},
                        {"62b5e50d314311fbc0417fc8", VideoCameraAngle.ExtraBehindRight},
                        {"62b5e50d314311fbc0418486", VideoCameraAngle.ExtraCenterFieldRight},
                        {"62b5e50d314311fbc04188a0", VideoCameraAngle.ExtraBehindLeft},
                        {"62b5e50d314311fbc0418d0f", VideoCameraAngle.ExtraCenterFieldLeft},
                        {"62b5e50e314311fbc04190d8", VideoCameraAngle.ExtraLeftRightOfPlate},
                        {"62b5e50e314311fbc04194fb", VideoCameraAngle.ExtraInfieldBehindRight},
                        {"62b5e50e314311fbc0419929", VideoCameraAngle.ExtraSlingShot},
                        {"62b5e50e314311fbc0419d26", VideoCameraAngle.ExtraInfieldBehindLeft},
                        {"62b5e50e314311fbc041a092", VideoCameraAngle.ExtraThirdBaseInfield},
                        {"62b5e50e314311fbc041a436", VideoCameraAngle.ExtraCenterFieldInfieldPropBehind},
                        {"62b5e50f314311fbc041a8a4", VideoCameraAngle.ExtraFirstBaseInfield},
                        {"62b5e50f314311fbc041aca6", VideoCameraAngle.ExtraCenterFieldInfieldPropBehindSecondString},
                        {"62b5e50f314311fbc041afe1", VideoCameraAngle.ExtraCenterFieldInfieldCloseBehindSecondString},
                        {"62b5e50f314311fbc041b407", VideoCameraAngle.ExtraBehindLeftSplitSquare},
                        {"62b5e50f314311fbc041b822", VideoCameraAngle.ExtraBehindOcFd},
                        {"62b5e510314311fbc041bcbc", VideoCameraAngle.ExtraBehindLfRfSplitSquare},
                        {"62b5e510314311fbc041c02c", VideoCameraAngle.ExtraSpareInfield},
                        {"62b5e510314311fbc041c31a", VideoCameraAngle.ExtraOf},
                        {"62b5e510314311fbc041c58a", VideoCameraAngle.ExtraCenterFieldInfieldPropOftShortStop},
                        {"62b5e510314311fbc041c722", VideoCameraAngle.ExtraCenterFieldInfieldPropOftCenterField},
                        {"62b5e511314311fbc041c8d6", VideoCameraAngle.ExtraOfBuildingWindowBehindLeft},
                        {"62b5e511314311fbc041ca64", VideoCameraAngle.ExtraSpareInfield2},
                        {"62b5e511314311fbc041cc5c", VideoCameraAngle.ExtraOfBehindRight},
                        {"62b5e511314311fbc041cdf8", VideoCameraAngle.ExtraInfieldOfBehindSplitSquare},
                        {"62b5e511314311fbc041cf6b", VideoCameraAngle.ExtraSpareInfield3},
                        {"62b5e512314311fbc041d193", VideoCameraAngle.ExtraCenterField2},
                        {"62b5e512314311fbc041d31b", VideoCameraAngle.ExtraOfBehindLeftSt},
                        {"62b5e512314311fbc041d419", VideoCameraAngle.ExtraOfBehindRightSt},
                        {"62b5e512314311fbc041d5b3", VideoCameraAngle.ExtraOfBehindLeftMinor},
                        {"62b5e512314311fbc041d723", VideoCameraAngle.ExtraOfBehindRightMinor},
                        {"62b5e512314311fbc041d86d", VideoCameraAngle.ExtraOfBehindLeftSplitSquareFourBox},
                        {"62b5e513314311fbc041db5f", VideoCameraAngle.ExtraSpareOf},
                        {"62b5e513314311fbc041de24", VideoCameraAngle.ExtraSpareOf2},
                    };

                /// <summary>
                /// Returns an EntityId built from the id string alone, without an iid. An enum
                /// value with no entry, or one whose mapped id is null or empty, returns
                /// EntityId.Empty instead of throwing. For example, GetId(VideoCameraAngle.Press)
                /// wraps Press's id, while GetId(VideoCameraAngle.Unknown) returns EntityId.Empty.
                /// </summary>
                public static EntityId GetId(VideoCameraAngle value)
                {
                    if (AngleIdByEnum.TryGetValue(value, out var id) && !string.IsNullOrEmpty(id))
                    {
                        return new EntityId(id);
                    }

                    return EntityId.Empty;
                }

                /// <summary>
                /// Converts the name through VideoAngles.GetEnum and passes the result to the enum
                /// overload, so the result depends on which enum value GetEnum yields for the name.
                /// </summary>
                public static EntityId GetId(string angleName)
                {
                    var value = VideoAngles.GetEnum(angleName);
                    return GetId(value);
                }

                /// <summary>
                /// Dictionary.TryGetValue throws ArgumentNullException on a null key, so angleId
                /// must not be null; any other unknown id maps to VideoCameraAngle.Unknown.
                /// </summary>
                private static VideoCameraAngle GetAngleById(string angleId)
                {
                    return AngleEnumById.TryGetValue(angleId, out var angleEnum)
                        ? angleEnum
                        : VideoCameraAngle.Unknown;
                }

                /// <summary>
                /// Builds on GetAngleById, so an unknown id yields the name VideoAngles.GetName
                /// gives for VideoCameraAngle.Unknown, the same call Angles.Unknown uses for its
                /// name.
                /// </summary>
                public static string GetNameById(string angleId)
                {
                    var angle = GetAngleById(angleId);
                    return VideoAngles.GetName(angle);
                }

                /// <summary>
                /// Values of 150 and above are shifted down by 116 before the cast, and lower
                /// values are cast unchanged. For example, 149 gives (VideoCameraAngle)149, 150
                /// gives 34 and 200 gives 84, so 34 and 150 produce the same enum value. Casting an
                /// integer to an enum never throws, so a result with no named member comes back as
                /// a bare number.
                /// </summary>
                public static VideoCameraAngle GetAngleByIid(uint angleIid)
                {
                    VideoCameraAngle result;
                    // Testing for at least 150 first also keeps the uint subtraction from wrapping
                    // below zero.
                    if (angleIid >= 150)
                    {
                        result = (VideoCameraAngle)(angleIid - 116);
                    }
                    else
                    {
                        result = (VideoCameraAngle)angleIid;
                    }

                    return result;
                }

                /// <summary>
                /// A null name gives false through the ?. and ?? operators. The test is a
                /// case-sensitive EndsWith on the suffix, so "Plate(Away)" and "Plate (Away)" both
                /// count, while "Plate (away)" does not.
                /// </summary>
                public static bool IsAway(string angleName) => angleName?.EndsWith(AwayAnglePostfix) ?? false;
                public static bool IsHome(string angleName) => angleName?.EndsWith(HomeAnglePostfix) ?? false;

                /// <summary>
                /// Null or empty names come back unchanged. Away is tested before Home, and only
                /// one suffix is removed before trailing spaces are trimmed: "Plate (Home)" becomes
                /// "Plate", and "Plate (Home) (Away)" becomes "Plate (Home)". A name with neither
                /// suffix is returned as given.
                /// </summary>
                public static string GetOriginalAngleName(string homeOrAwayAngleName)
                {
                    if (string.IsNullOrEmpty(homeOrAwayAngleName))
                    {
                        return homeOrAwayAngleName;
                    }
                    // A new two-element array is built on each call, and its order makes Away win
                    // over Home.
                    foreach (var postfix in new [] { AwayAnglePostfix, HomeAnglePostfix })
                    {
                        if (homeOrAwayAngleName.EndsWith(postfix))
                        {
                            // Substring keeps everything before the suffix, and TrimEnd then drops
                            // any whitespace left in front of it.
                            return homeOrAwayAngleName.Substring(0, homeOrAwayAngleName.Length - postfix.Length).TrimEnd();
                        }
                    }
                    return homeOrAwayAngleName;
                }
            }
        }
    }
}
