/*
 * Shot types used as filter values, each with a display name and a display Order from 1 to 11 that
 * differs from declaration order, so Dunk comes first and Tip last. A comment above each member
 * gives its value in hexadecimal.
 */
namespace TelvaRia.Model.DataFilters.ShotTypes;

using System.ComponentModel.DataAnnotations;
using TelvaRia.Model.Utilities;

/// <summary>
/// The five members valued 1001 to 1005 all carry MGSCFilter, while the six lower values, 406 to
/// 430, carry no marker.
/// </summary>
public enum FiltrationShotType
{
    //0x0196
    [Display(Name = "Hook (Post)", Order = 3)]
    HookShot = 406,
    //0x01A7
    [Display(Name = "Tip", Order = 11)]
    TipShot = 423,
    //0x01A8
    [Display(Name = "Layup", Order = 2)]
    Layup = 424,
    //0x01AB
    [Display(Name = "Dunk", Order = 1)]
    Dunk = 427,
    //0x01AC
    [Display(Name = "Jumper", Order = 5)]
    Jumper = 428,
    //0x01AE
    [Display(Name = "Floater/Runner", Order = 4)]
    FloaterRunner = 430,
    //0x03E9
    [Display(Name = "Dribble Jumper", Order = 6)]
    [MGSCFilter]
    DribbleJumper = 1001,
    //0x03EA
    [Display(Name = "Early Jumper", Order = 7)]
    [MGSCFilter]
    EarlyJumper = 1002,
    //0x03EB
    [Display(Name = "Catch and Shoot Jumper", Order = 8)]
    [MGSCFilter]
    CatchAndShootJumper = 1003,
    //0x03EC
    [Display(Name = "Guarded", Order = 9)]
    [MGSCFilter]
    Guarded = 1004,
    //0x03ED
    [Display(Name = "Unguarded", Order = 10)]
    [MGSCFilter]
    Unguarded = 1005
}
