// Stand-in for the game portal's page that hosts the game (not the portal itself): it runs the
// scripts' JavaScript for real with Jint, against a small page API of its own that keeps the
// player's session, shows the registration box and prints the submitted statistics.
using System;
using Jint;
using UnityEngine;

namespace Kongregate
{
    public class KongregatePage
    {
        private const string Api = @"
var player = null, registrationBoxShown = false, loginListeners = [];
var unityObject = {
    SendMessage: function (objectName, methodName, value) { sendMessage(objectName, methodName, String(value)); }
};
var kongregateUnitySupport = {
    initAPI: function (objectName, callbackName) {
        if (player != null) { unityObject.SendMessage(objectName, callbackName, [player.id, player.name, player.token].join('|')); }
    },
    getUnityObject: function () { return unityObject; }
};
var kongregate = {
    services: {
        addEventListener: function (eventName, listener) { if (eventName == 'login') { loginListeners.push(listener); } },
        isGuest: function () { return player == null; },
        showRegistrationBox: function () { registrationBoxShown = true; print('Portal: the registration box is shown'); },
        getUserId: function () { return player.id; },
        getUsername: function () { return player.name; },
        getGameAuthToken: function () { return player.token; }
    },
    stats: {
        submit: function (statName, value) { print('Portal: stat ' + statName + ' = ' + value); }
    }
};
function completeRegistration(id, name, token) {
    if (!registrationBoxShown) { return false; }
    registrationBoxShown = false;
    player = { id: id, name: name, token: token };
    print('Portal: signed in as ' + name);
    loginListeners.forEach(function (listener) { listener(); });
    return true;
}";

        private readonly Jint.Engine script = new Jint.Engine();

        /// <summary>
        /// The page opens with a guest playing.
        /// </summary>
        public KongregatePage()
        {
            script.SetValue("print", new Action<string>(Console.WriteLine));
            script.SetValue("sendMessage", new Action<string, string, string>((objectName, methodName, value) => GameObject.Find(objectName).SendMessage(methodName, value)));
            script.Execute(Api);
        }

        public void Eval(string javaScript)
        {
            script.Execute(javaScript);
        }

        /// <summary>
        /// Completes the registration box: the guest becomes that player and the login listeners
        /// run. False when no box is shown.
        /// </summary>
        public bool SignIn(string id, string name)
        {
            return script.Invoke("completeRegistration", id, name, Guid.NewGuid().ToString("N")).AsBoolean();
        }
    }
}
