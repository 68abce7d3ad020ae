/*
 * Acts as a static, program-wide message hub for key, mouse and request messages. Each kind of
 * message pairs a static event with a delegate type and, for most, a small read-only argument
 * class whose values are fixed when it is constructed. A sender builds the argument object and
 * calls the matching Raise method, which runs the subscribed handlers synchronously on the
 * caller's thread, or does nothing when none is subscribed. Because the events are static,
 * handlers stay registered until they are explicitly removed, whichever object added them.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework.Input;

namespace Tesneha
{
    public class Events
    {
        /// <summary>
        /// Key events carry a whole KeyboardState rather than one key, so a handler reads which
        /// keys are down from that state.
        /// </summary>
        public static event KeyEventHandler OnKeyDown;
        public static event KeyEventHandler OnKeyUp;
        public static event MouseEventHandler OnMouseClick;
        public static event MouseEventHandler OnMouseMove;
        /// <summary>
        /// The exit request carries no data, so it uses the parameterless EmptyEventHandler.
        /// </summary>
        public static event EmptyEventHandler OnExitGameRequest;
        public static event ViewChangeRequestEventHandler OnViewChangeRequest;
        /// <summary>
        /// Load and save requests share FileRequestEventArgs, so a save request also carries a
        /// LoadMap flag.
        /// </summary>
        public static event FileRequestEventHandler OnFileLoadRequest;
        public static event FileRequestEventHandler OnFileSaveRequest;
        public static event StoreRequestEventHandler OnStoreRequest;
        public static event MouseVisibilityChangeRequestEventHandler OnMouseVisibilityChangeRequest;
        public static event TextRequestEventHandler OnTextRequest;
        public static event ScriptExecRequestEventHandler OnScriptExecRequest;

        /// <summary>
        /// Handlers receive the argument object directly, without the usual sender parameter, so
        /// they cannot tell who raised the event.
        /// </summary>
        public delegate void KeyEventHandler(KeyEventArgs e);
        public class KeyEventArgs
        {
            /// <summary>
            /// KeyboardState is a struct, so this field keeps its own copy from construction, and
            /// later keyboard polling does not change what handlers see.
            /// </summary>
            private KeyboardState keyState;
            public KeyEventArgs(KeyboardState keyboardState)
            {
                this.keyState = keyboardState;
            }
            public KeyboardState KeyState
            {
                get
                {
                    return this.keyState;
                }
            }
        }

        public delegate void MouseEventHandler(MouseEventArgs e);
        public class MouseEventArgs
        {
            /// <summary>
            /// MouseState is also a struct, so position and buttons stay as they were when the args
            /// were built.
            /// </summary>
            private MouseState mouseState;
            public MouseEventArgs(MouseState mouseState)
            {
                this.mouseState = mouseState;
            }

            public MouseState MouseState
            {
                get
                {
                    return this.mouseState;
                }
            }
        }


        public delegate void EmptyEventHandler();

        public delegate void ViewChangeRequestEventHandler(ViewChangeRequestEventArgs e);
        public class ViewChangeRequestEventArgs
        {
            /// <summary>
            /// The ID is passed on without any check here, so an unknown or null ID reaches every
            /// subscribed handler unchanged.
            /// </summary>
            private string newViewID;

            public ViewChangeRequestEventArgs(string newViewID)
            {
                this.newViewID = newViewID;
            }

            public string NewViewID
            {
                get
                {
                    return this.newViewID;
                }
            }
        }

        public delegate void FileRequestEventHandler(FileRequestEventArgs e);
        public class FileRequestEventArgs
        {
            private string file;
            /// <summary>
            /// Set only through the constructors, so the flag is fixed for the lifetime of the
            /// args.
            /// </summary>
            private bool loadMap;

            public string FileName
            {
                get
                {
                    return this.file;
                }
            }
            public bool LoadMap
            {
                get { return this.loadMap; }
            }

            public FileRequestEventArgs(string fileName, bool loadMap)
            {
                this.file = fileName;
                this.loadMap = loadMap;
            }

            /// <summary>
            /// Defaults LoadMap to true. For example, new FileRequestEventArgs("a") gives FileName
            /// "a" and LoadMap true.
            /// </summary>
            public FileRequestEventArgs(string fileName)
                : this(fileName, true)
            {

            }
        }

        public delegate void StoreRequestEventHandler(StoreRequestEventArgs e);
        public class StoreRequestEventArgs
        {
            /// <summary>
            /// Stores the caller's list reference, not a copy, so changes made by the caller or by
            /// any handler are visible to both.
            /// </summary>
            IList<int> items;

            public IList<int> Items
            {
                get { return this.items; }
            }

            public StoreRequestEventArgs(IList<int> items)
            {
                this.items = items;
            }
        }

        public delegate void MouseVisibilityChangeRequestEventHandler(MouseVisibilityChangeRequestEventArgs e);
        public class MouseVisibilityChangeRequestEventArgs
        {
            /// <summary>
            /// True requests a visible cursor and false a hidden one. The value is only carried
            /// here, and the effect depends on the subscribed handler.
            /// </summary>
            private bool mouseVisible;

            public bool MouseVisible
            {
                get { return this.mouseVisible; }
            }
            public MouseVisibilityChangeRequestEventArgs(bool mouseVisible)
            {
                this.mouseVisible = mouseVisible;
            }
        }

        public delegate void TextRequestEventHandler(TextRequestEventArgs e);
        public class TextRequestEventArgs
        {
            string text;

            public TextRequestEventArgs(string text)
            {
                this.text = text;
            }

            public string Text
            {
                get { return this.text; }
            }
        }

        public delegate void ScriptExecRequestEventHandler(ScriptExecRequestEventArgs e);
        public class ScriptExecRequestEventArgs
        {
            /// <summary>
            /// The script text is stored as given, with no parsing or validation at this point.
            /// </summary>
            string script;

            public ScriptExecRequestEventArgs(string script)
            {
                this.script = script;
            }

            public string Script
            {
                get { return this.script; }
            }
        }
        
        /// <summary>
        /// A null event means no handler is subscribed, so the call is skipped. Otherwise the
        /// multicast delegate calls every handler in subscription order. If one handler throws, the
        /// remaining handlers do not run and the exception propagates to the code that raised the
        /// event.
        /// </summary>
        public static void RaiseOnKeyDownEvent(KeyEventArgs keyEventArgs)
        {
            if (OnKeyDown != null)
            {
                OnKeyDown(keyEventArgs);
            }
        }

        public static void RaiseOnKeyUpEvent(KeyEventArgs keyEventArgs)
        {
            if (OnKeyUp != null)
            {
                OnKeyUp(keyEventArgs);
            }
        }

        public static void RaiseOnMouseClickEvent(MouseEventArgs mouseEventArgs)
        {
            if (OnMouseClick != null)
            {
                OnMouseClick(mouseEventArgs);
            }
        }

        public static void RaiseOnMouseMoveEvent(MouseEventArgs mouseEventArgs)
        {
            if (OnMouseMove != null)
            {
                OnMouseMove(mouseEventArgs);
            }
        }


        /// <summary>
        /// Takes no arguments because the exit request has nothing to pass to handlers.
        /// </summary>
        public static void RaiseOnExitGameRequestEvent()
        {
            if (OnExitGameRequest != null)
            {
                OnExitGameRequest();
            }
        }

        public static void RaiseOnViewChangeRequestEvent(ViewChangeRequestEventArgs e)
        {
            if (OnViewChangeRequest != null)
            {
                OnViewChangeRequest(e);
            }
        }

        public static void RaiseOnFileLoadRequestEvent(FileRequestEventArgs e)
        {
            if (OnFileLoadRequest != null)
            {
                OnFileLoadRequest(e);
            }
        }

        /// <summary>
        /// Uses the same args type as load requests, so handlers receive a LoadMap value on save as
        /// well.
        /// </summary>
        public static void RaiseOnFileSaveRequestEvent(FileRequestEventArgs e)
        {
            if (OnFileSaveRequest != null)
            {
                OnFileSaveRequest(e);
            }
        }

        /// <summary>
        /// Handlers get the list reference held by the args, so a handler can change the list the
        /// sender passed in.
        /// </summary>
        public static void RaiseOnStoreRequestEvent(StoreRequestEventArgs e)
        {
            if(OnStoreRequest != null)
            {
                OnStoreRequest(e);
            }
        }

        public static void RaiseOnMouseVisibilityChangeRequestEvent(MouseVisibilityChangeRequestEventArgs e)
        {
            if(OnMouseVisibilityChangeRequest != null)
            {
                OnMouseVisibilityChangeRequest(e);
            }
        }

        public static void RaiseOnTextRequestEvent(TextRequestEventArgs e)
        {
            if(OnTextRequest != null)
            {
                OnTextRequest(e);
            }
        }

        /// <summary>
        /// Like the other Raise methods, runs synchronously, so the script handlers finish before
        /// this call returns.
        /// </summary>
        public static void RaiseOnScriptExecRequestEvent(ScriptExecRequestEventArgs e)
        {
            if (OnScriptExecRequest != null)
            {
                OnScriptExecRequest(e);
            }
        }
    }
}
