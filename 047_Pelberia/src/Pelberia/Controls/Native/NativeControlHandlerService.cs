/*
 * Keeps handler factories keyed by token and, on request, builds a native control handler from the
 * window, presenter and token. CreateToken pairs a native control type with a control token to
 * form one such key.
 */
using Avalonia.Controls;
using System;
using System.Collections.Generic;

namespace Pelberia.Controls.Native
{
    public class NativeControlHandlerService : INativeControlHandlerService
    {
        private readonly Dictionary<object, Func<Window, NativeControlPresenter, object?, INativeControlHandler>> _handlerFactories = new();

        public object CreateToken(Type nativeControlType, object? controlToken) => new KeyValuePair<Type, object>(nativeControlType, (controlToken));

        public INativeControlHandler FindHandler(Window mainWindow, NativeControlPresenter control, object? token)
        {
            // Throws KeyNotFoundException when no factory was registered under this token.
            var factory = _handlerFactories[token];
            return factory(mainWindow, control, token);
        }

        public void RegisterHandler(object token, Func<Window, NativeControlPresenter, object?, INativeControlHandler> factory)
        {
            // Add throws when the token is already registered.
            _handlerFactories.Add(token, factory);
        }
    }
}
