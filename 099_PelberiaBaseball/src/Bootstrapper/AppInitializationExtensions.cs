/*
 * Adds global error handling to the Avalonia builder. The handling set up by
 * InitGlobalErrorHandlingToRxApp comes first; then, in an AfterSetup callback, ReactiveUI's
 * default exception handler is replaced with SBRxGlobalAppHandler.
 */
using Avalonia;
using ReactiveUI;
using Pelberia.Common;
using Pelberia.Logger;

namespace Pelberia.Baseball.Bootstrapper;

public static class AppInitializationExtensions
{
    public static AppBuilder SetupGlobalErrorHandlers(this AppBuilder b)
    {
        return b
            .InitGlobalErrorHandlingToRxApp()
            .SetupSBRxAppDefaultExceptionHandler();
    }
    public static AppBuilder SetupSBRxAppDefaultExceptionHandler(this AppBuilder b)
    {
        //After Error Handling set up "DefaultExceptionHandler"
        return b.AfterSetup(_ =>
        {
            RxApp.DefaultExceptionHandler = new SBRxGlobalAppHandler();
        });
    }
}
