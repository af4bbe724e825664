/*
 * Eighteen sticker kinds: five numbered players with ball, five players, five defenders, two ball
 * styles and a cone.
 */
namespace Pelberia.Client.Skia.Shapes.Abstraction;

public enum StickerTypes
{
    PlayerBall1,
    PlayerBall2,
    PlayerBall3,
    PlayerBall4,
    PlayerBall5,
    Player1,
    Player2,
    Player3,
    Player4,
    Player5,
    PlayerDefense1,
    PlayerDefense2,
    PlayerDefense3,
    PlayerDefense4,
    PlayerDefense5,
    BallCircle,
    BallBasketball,
    Cone
}
