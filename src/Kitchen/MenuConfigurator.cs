/*
 * Runs once when the scene starts: optionally closes every open window, resolves the window class
 * named in mainWindowType and shows it, or logs an error when no type of that name exists.
 */
using UnityEngine;
using Zenject;
using Engine;
using System;
using Models;


namespace Kitchen
{
    public class MenuConfigurator : MonoBehaviour
    {
        [Inject]
        private ILog _log;

        [Inject]
        private IUIManager _uiManager;

        public string mainWindowType;

        public bool closeAllWindows;

        void Start()
        {
            if(closeAllWindows)
                _uiManager.closeAll();

            Type t = ReflectionHelper.findType(mainWindowType);
            if (t != null)
            {
                _uiManager.showWindow(t, 0, null);
            }
            else
            {
                _log.logErrorFormat("window type not found: {0}", mainWindowType);
            }

            // Removes only this component, not its GameObject.
            Destroy(this);
        }


    }
}
