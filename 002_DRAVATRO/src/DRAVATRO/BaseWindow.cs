/*
 * Drives a UI window through four states (Intro, Idle, Outro, None), built in Awake and stepped
 * each Update. Intro blocks input and fires the m_AnimIn trigger, and lasts until OnFadeInComplete
 * is called; Idle then enables input and buttons. Close forces Outro, which fires m_AnimOut and
 * waits for OnFadeOutComplete. Leaving Outro removes the window through WindowManager and destroys
 * its GameObject. Without an Animator or trigger name, each animated step is skipped, and
 * subclasses hook in through the virtual Window* methods and the two events.
 */
using UnityEngine;
using System;
using DRAVATRO.UI;
using DRAVATRO.Attribute;
using DRAVATRO.Audio;

namespace DRAVATRO
{
    public class BaseWindow : MonoBehaviour
    {
        [Header("Window")]
        [SerializeField]
        public Window.Layer m_Layer;
        public CanvasType m_Canvas = CanvasType.BASE;
        /// <summary>
        /// Enabled in Idle and disabled on closing. Must be assigned, even as an empty array,
        /// because EnableButtons loops over it without a null check.
        /// </summary>
        public EventButton[] m_ButtonsToDisable = null;

        /// <summary>
        /// Animator trigger names; null or empty makes the matching transition instant.
        /// </summary>
        [AnimatorParameter]
        public string m_AnimIn = null;

        [AnimatorParameter]
        public string m_AnimOut = null;

        public RectTransform RectTransform { get { return (RectTransform)transform; } }

        protected StateMachine m_WindowSM;
        protected CanvasGroup m_CanvasGroup;
        protected Animator m_Animator;

        /// <summary>
        /// Raised on entering Intro and Outro, before any animation starts; BaseWindowAudioPlayer
        /// uses them for sounds.
        /// </summary>
        public event Action OnIntroEnter;
        public event Action OnOutroEnter;

        protected virtual void Awake()
        {
            m_CanvasGroup = GetComponent<CanvasGroup>();
            m_Animator = GetComponent<Animator>();

            InitStateMachine();
        }

        /// <summary>
        /// Overrides must create m_WindowSM, because Update steps it every frame.
        /// </summary>
        protected virtual void InitStateMachine()
        {
            m_WindowSM = new StateMachine();

            // STATE NONE
            m_WindowSM.AddState((uint)WindowState.None);

            // STATE INTRO
            m_WindowSM.AddState((uint)WindowState.Intro);
            m_WindowSM.AddCallback((uint)WindowState.Intro, StateMachine.CallbackType.LOAD, StateIntro_Enter);
            m_WindowSM.AddCallback((uint)WindowState.Intro, StateMachine.CallbackType.UNLOAD, StateIntro_Exit);

            // STATE IDLE
            m_WindowSM.AddState((uint)WindowState.Idle);
            m_WindowSM.AddCallback((uint)WindowState.Idle, StateMachine.CallbackType.LOAD, StateIdle_Enter);
            m_WindowSM.AddCallback((uint)WindowState.Idle, StateMachine.CallbackType.UPDATE, StateIdle_Update);

            // STATE OUTRO
            m_WindowSM.AddState((uint)WindowState.Outro);
            m_WindowSM.AddCallback((uint)WindowState.Outro, StateMachine.CallbackType.LOAD, StateOutro_Enter);
            m_WindowSM.AddCallback((uint)WindowState.Outro, StateMachine.CallbackType.UNLOAD, StateOutro_Exit);
			
            m_WindowSM.SetState((uint)WindowState.Intro);
        }

        protected virtual void Update()
        {
            m_WindowSM.OnUpdate();
        }

        public void EnableButtons(bool i_Enable)
        {
            for (int i = 0; i < m_ButtonsToDisable.Length; i++)
            {
                m_ButtonsToDisable[i].disabled = !i_Enable;
            }
        }

        /// <summary>
        /// Returns true when it handled the back press; only Popup windows close, and other windows
        /// leave the press to the caller.
        /// </summary>
        public virtual bool OnBackButton()
        {
            if (m_Layer.m_Group == Window.Layer.Group.Popup)
            {
                Close();
                return true;
            }

            return false;
        }

        #region State

        private void StateIntro_Enter()
        {
            if (OnIntroEnter != null)
            {
                OnIntroEnter();
            }

            // Input stays off during the intro, so clicks cannot land mid-animation.
            EnabledCanvasGroup(false);

            if (m_Animator != null && !string.IsNullOrEmpty(m_AnimIn))
            {
                m_Animator.SetTrigger(m_AnimIn);
            }
            else
            {
                m_WindowSM.SetState((uint)WindowState.Idle);
                EnableButtons(false);
            }
        }

        /// <summary>
        /// WindowOpened runs when leaving Intro, that is, once the intro has finished.
        /// </summary>
        private void StateIntro_Exit()
        {
            WindowOpened();
        }

        private void StateIdle_Enter()
        {
            EnabledCanvasGroup(true);
            EnableButtons(true);
        }

        private void StateIdle_Update()
        {
            WindowIdle();
        }

        private void StateOutro_Enter()
        {
            if (OnOutroEnter != null)
            {
                OnOutroEnter();
            }

            if (m_Animator != null && !string.IsNullOrEmpty(m_AnimOut))
            {
                m_Animator.SetTrigger(m_AnimOut);
            }
            else
            {
                m_WindowSM.SetState((uint)WindowState.None);
            }
        }

        /// <summary>
        /// Order matters: the subclass hook runs first, then the manager drops the window, and only
        /// then is the GameObject destroyed.
        /// </summary>
        private void StateOutro_Exit()
        {
            WindowClosed();

            WindowManager.Instance.FinalizeRemoveWindow(this);

            Destroy(gameObject);
        }
        #endregion

        #region Getter / Setter

        public int GetLayer() { return m_Layer.Value; }

        public enum WindowState
        {
            None = 0,

            Intro = 1,
            Idle = 2,
            Outro = 3
        }
        #endregion

        #region Event

        /// <summary>
        /// An instant close drops the Animator reference, so Outro skips m_AnimOut and goes
        /// straight to None; buttons and input are disabled first.
        /// </summary>
        public void Close(bool i_Instant = false)
        {
            if (i_Instant)
            {
                m_Animator = null;
            }

            EnableButtons(false);
            EnabledCanvasGroup(false);
            m_WindowSM.ForceSetState((uint)WindowState.Outro);
        }

        public WindowState CurrentState { get { return (WindowState)m_WindowSM.CurrentState; } }
        #endregion

        #region Private

        /// <summary>
        /// Toggles only interactable, not alpha; a missing CanvasGroup is ignored.
        /// </summary>
        protected void EnabledCanvasGroup(bool i_Enable)
        {
            if (m_CanvasGroup != null)
            {
                m_CanvasGroup.interactable = i_Enable;
            }
        }
        #endregion

        #region Override

        protected virtual void WindowOpened() { }

        protected virtual void WindowIdle() { }

        protected virtual void WindowClosed() { }

        /// <summary>
        /// Acts only in Intro, so a call in any other state does nothing.
        /// </summary>
        virtual public void OnFadeInComplete()
        {
            if (m_WindowSM.CurrentState == (uint)WindowState.Intro)
            {
                m_WindowSM.SetState((uint)WindowState.Idle);
            }
        }

        /// <summary>
        /// Moving from Outro to None leaves Outro, whose exit handler removes and destroys the
        /// window.
        /// </summary>
        virtual public void OnFadeOutComplete()
        {
            if (m_WindowSM.CurrentState == (uint)WindowState.Outro)
            {
                m_WindowSM.SetState((uint)WindowState.None);
            }
        }
        #endregion
    }
}
