/*
 * Holds fixed telemetry activity names for app start, login and logout, grouped in nested classes.
 */
namespace Pelberia.Baseball.Core.Telemetry;

public static class Keys
{
  public static class Activities
  {
    public static class App
    {
      public static readonly string Start = "app.start";
      public static readonly string Login = "app.login";
      public static readonly string Logout = "app.logout";
    }
  }
}
