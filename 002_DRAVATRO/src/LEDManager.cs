/*
 * Keeps a list of loaded animations and a list of playing instances, and drives the LED controller
 * from them. Public calls such as PlayLEDAnimation or StopLEDAnimation only fill a slot or set a
 * status flag. Each frame, Update advances every instance by scaled frame time, copies its current
 * frame into the per-channel buffers, and hands the touched channel list to the sender thread
 * under m_Lock. The sender thread polls every 4 ms and pushes every channel's write-side buffer to
 * the controller. Awake must open a port first, because buffers, loaded animations and the thread
 * are only set up after a controller is found.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Threading;
using System.Linq;

public class LEDManager : DRAVATRO.Singleton<LEDManager>
{
    /// <summary>
    /// Stays null when no port opens; IsEnabled tests this and ClearLEDChannel and TouchChannels do
    /// nothing while it is null.
    /// </summary>
    private LedControllerLib.LedController m_LEDController;

    /// <summary>
    /// Snapshot of m_ChannelToUpdateList copied under m_Lock at the end of each Update, so the
    /// sender thread never sees the list while Update is rebuilding it.
    /// </summary>
    private List<int> m_ChannelToUpdateThreadList;

    /// <summary>
    /// Filled by SetLEDAnimation with every LEDInfo.LedAnimNames name containing a given substring,
    /// in enum order.
    /// </summary>
    public string[] sLedIdleRight;
    public string[] sLedIdleLeft;
    public string[] sLedIdleDesk;

    /// <summary>
    /// Filled the same way as the idle arrays, from the attract substrings.
    /// </summary>
    public string[] sLedAttractRight;
    public string[] sLedAttractLeft;

    /// <summary>
    /// Single names taken from fixed positions in LEDInfo.GetLedAnimNames, so reordering that array
    /// changes which animation is picked.
    /// </summary>
    public string sLedEvolveDesk;
    public string sLedEvolveRight;
    public string sLedEvolveLeft;

    /// <summary>
    /// Runs StartThread; all three thread fields below are read and written inside lock (m_Lock).
    /// </summary>
    private Thread m_LedThread;
    private bool m_StopThread;
    /// <summary>
    /// Set by every Update and cleared by the thread once it has sent, so at most one send happens
    /// per Update.
    /// </summary>
    private bool m_UpdateThread;

    /// <summary>
    /// One entry per controller channel holding that channel's LED count; the count of entries
    /// sizes the controller and the buffer list, and PrepareAnimationMask sums the entries to get
    /// the total LED count.
    /// </summary>
    public List<int> m_ControllerChannelDescription = new List<int>();

    /// <summary>
    /// Every loaded and stream animation; lookups compare GetName and take the first match.
    /// </summary>
    private List<LEDAnimation> m_LEDAnimationList = new List<LEDAnimation>();
    /// <summary>
    /// Channels touched during the current Update, kept free of duplicates with IndexOf checks
    /// before each Add.
    /// </summary>
    private List<int> m_ChannelToUpdateList = new List<int>();
    /// <summary>
    /// When true, the channels of an animation that ends or is stopped are blanked in the buffers.
    /// </summary>
    private bool m_ClearAfterLastFrame = true;
    private object m_Lock = new object();
    /// <summary>
    /// Index in this list is the channel ID, matching the order of m_ControllerChannelDescription.
    /// </summary>
    private List<LEDBuffer> m_ChannelBufferList = new List<LEDBuffer>();
    /// <summary>
    /// Finished instances are set to null instead of removed, so index i stays valid inside the
    /// Update loop and PlayLEDAnimation can reuse the first null slot.
    /// </summary>
    private List<PlayingAnimation> m_PlayingAnimationList = new List<PlayingAnimation>();

    public delegate void AnimCallback(AnimStatus o_AnimStatus);

    /// <summary>
    /// Runtime state of one playback of an LEDAnimation: timing, mask, chain position and callback.
    /// </summary>
    class PlayingAnimation {
        public LEDAnimation m_SrcAnim;
        /// <summary>
        /// Time spent on the current frame, scaled by m_Speed; the frame advances once it passes
        /// m_CurrentFrameTime, the duration of m_CurrentFrame.
        /// </summary>
        public float m_CurrentTimer;
        public int m_CurrentFrame;
        public float m_CurrentFrameTime;
        public PlaybackMode m_PlaybackMode;
        public float m_Speed;
        public bool m_Paused;
        /// <summary>
        /// Pairs of (start, count) over the LED index, built by PrepareAnimationMask and passed to
        /// CopyFrame.
        /// </summary>
        public int[] m_Mask;
        /// <summary>
        /// Position in m_AnimNames of the animation now playing; reaching a frame end moves the
        /// chain to the next name.
        /// </summary>
        public int m_AnimNamesIdx;
        public string[] m_AnimNames;
        public AnimStatus m_AnimStatus;
        /// <summary>
        /// An event can only be invoked inside the class that declares it, so this getter hands the
        /// delegate out for LEDManager to invoke it and to pass it to the next animation in a
        /// chain.
        /// </summary>
        public AnimCallback GetAC { get => m_AnimCallback; }
        public event AnimCallback m_AnimCallback;
    }

    /// <summary>
    /// AS_START is set when play begins and becomes AS_STARTED after Update copies the first frame;
    /// AS_END is set by the stop calls and becomes AS_ENDED when Update clears the slot and fires
    /// the callback.
    /// </summary>
    public enum AnimStatus {
        AS_START = 0,
        AS_STARTED,
        AS_END,
        AS_ENDED,
        AS_LAST
    }

    /// <summary>
    /// The paused variants exist only as input: PlayLEDAnimation stores them as the base mode with
    /// m_Paused set.
    /// </summary>
    public enum PlaybackMode {
        PBM_SINGLE = 0,
        PBM_SINGLE_PAUSED,

        PBM_LOOP,

        PBM_LOOP_PAUSED,
        PBM_LAST
    }

    public LEDManager() : base()
    {}

    public bool IsEnabled() => m_LEDController != null;

    /// <summary>
    /// Tries ports COM2 to COM19 in order; a constructor that throws leaves the controller null and
    /// moves to the next port, and the first success sets everything up and breaks out.
    /// </summary>
    public override void Awake()
    {
        base.Awake();
        // With an empty channel description no port is tried and the controller stays null.
        if (m_ControllerChannelDescription.Count > 0) {

            
            for (int i = 2; i < 20; ++i) {

                try {
                    // The \\.\COM form is the Windows device path for a serial port, which also
                    // works for port numbers above 9.
                    m_LEDController = new LedControllerLib.LedController(@"\\.\COM" + i, m_ControllerChannelDescription.Count);

                } catch (System.Exception) {
                    m_LEDController = null;
                    continue;
                }

                Debug.Log("Connecto to LED Lights on COM" + i);

                List<int> oAllChannelList = new List<int>();

                for (int j = 0; j < m_ControllerChannelDescription.Count; ++j) {
                    // Buffers are made only once a port opens, one per channel in description
                    // order, so buffer index equals channel ID.
                    m_ChannelBufferList.Add(new LEDBuffer(m_ControllerChannelDescription[j]));
                    oAllChannelList.Add(j);
                }
                // Sends the newly allocated buffers of every channel once before any animation
                // plays.
                TouchChannels(oAllChannelList);

                // Loads every name in LEDInfo.GetLedAnimNames; the result is not checked, and
                // loading stops at the first name that fails to load.
                DRAVATRO.Singleton<LEDManager>.Instance.LoadAnimations(LEDInfo.GetLedAnimNames);

                //We create a thread to send the LED buffers to the controller
                m_LedThread = new Thread(StartThread);
                // Started only after the buffers exist, since the thread reads them on every poll.
                m_LedThread.Start();

                break;
            }

            if (m_LEDController == null) {
                Debug.Log("==> No LED controller found <==");
            }
        }
    }

    /// <summary>
    /// Matches with Contains, not a prefix test, so any enum name holding the substring anywhere is
    /// returned, e.g. "BD_idle_" matches every name containing that text.
    /// </summary>
    IList<string> GetAnimNames(string as_Name)
    {
        List<string> outFileNames = new List<string>();
        foreach (LEDInfo.LedAnimNames nameEnumerator in System.Enum.GetValues(typeof(LEDInfo.LedAnimNames)))
        {
            if (nameEnumerator.ToString().Contains(as_Name))
            {
                outFileNames.Add(nameEnumerator.ToString());
            }
        }
        return outFileNames.AsReadOnly();
    }

    void Start()
    {
        // Unity runs Start after Awake, so the names are chosen once the animations are loaded.
        SetLEDAnimation();
    }

    public void SetLEDAnimation(){

        // The two branches differ only in the desk idle substring and the GetLedAnimNames position
        // used for sLedEvolveDesk.
        if (DRAVATRO.Singleton<OperatorMenu>.Instance.LedOption == 0){

            sLedIdleRight = GetAnimNames("BD_idle_").ToArray();
            sLedIdleLeft = GetAnimNames("BG_idle_").ToArray();
            sLedIdleDesk = GetAnimNames("Desk_idle_").ToArray();

            sLedAttractRight = GetAnimNames("BD_attract_").ToArray();
            sLedAttractLeft = GetAnimNames("BG_attract_").ToArray(); ;



            sLedEvolveRight = LEDInfo.GetLedAnimNames[1];
            sLedEvolveLeft = LEDInfo.GetLedAnimNames[7];
            sLedEvolveDesk = LEDInfo.GetLedAnimNames[12];

        }else{

            sLedIdleRight = GetAnimNames("BD_idle_").ToArray();
            sLedIdleLeft = GetAnimNames("BG_idle_").ToArray();

            sLedIdleDesk = GetAnimNames("Desk_mini_idle_").ToArray();

            sLedAttractRight = GetAnimNames("BD_attract_").ToArray();
            sLedAttractLeft = GetAnimNames("BG_attract_").ToArray(); ;

            sLedEvolveRight = LEDInfo.GetLedAnimNames[1];
            sLedEvolveLeft = LEDInfo.GetLedAnimNames[7];
            sLedEvolveDesk = LEDInfo.GetLedAnimNames[16];
            
        }
    }

    private void Update()
    {
        // Rebuilt from scratch each frame; only channels written during this Update end up in the
        // thread snapshot.
        m_ChannelToUpdateList.Clear();

        for (int i = 0; i < m_PlayingAnimationList.Count; ++i) {
            PlayingAnimation oAnim = m_PlayingAnimationList[i];
            if (oAnim == null) { continue; }


            // A new instance copies its start frame at once without advancing its timer, so the
            // first frame is shown for its full duration.
            if (oAnim.m_AnimStatus == AnimStatus.AS_START) {

                foreach(int c in oAnim.m_SrcAnim.GetUsedChannelIDs()) {
                    if (m_ChannelToUpdateList.IndexOf(c) == -1) {
                        m_ChannelToUpdateList.Add(c);
                    }
                }

                // Writes the frame into the channel buffers, limited to the LED ranges in m_Mask.
                oAnim.m_SrcAnim.CopyFrame(oAnim.m_CurrentFrame, m_ChannelBufferList, oAnim.m_Mask);
                oAnim.m_AnimStatus = AnimStatus.AS_STARTED;
                continue;
            }

            // A stop request: the slot is freed first, then the channels are blanked if enabled,
            // then the callback gets AS_ENDED.
            if (oAnim.m_AnimStatus == AnimStatus.AS_END) {

                oAnim.m_AnimStatus = AnimStatus.AS_ENDED;
                m_PlayingAnimationList[i] = null;

                if (m_ClearAfterLastFrame && (oAnim.m_SrcAnim != null)) {

                    foreach (int c in oAnim.m_SrcAnim.GetUsedChannelIDs()) {
                        if (m_ChannelToUpdateList.IndexOf(c) == -1) {
                            m_ChannelToUpdateList.Add(c);
                        }
                        ClearLEDChannel(c);

                    }
                    // m_SrcAnim is dropped only in this branch; with clearing off, the reference
                    // stays until the instance is collected.
                    oAnim.m_SrcAnim = null;
                }

                if (oAnim.GetAC != null) {
                    oAnim.GetAC(oAnim.m_AnimStatus);
                }
                continue;
            }

            // A paused instance keeps its frame and timer and writes nothing to the buffers.
            if (oAnim.m_Paused) { continue; }

            // Speed scales elapsed time: at speed 2 and deltaTime 0.016, the timer gains 0.032.
            oAnim.m_CurrentTimer += Time.deltaTime * oAnim.m_Speed;

            // IsDirty forces a recopy of the current frame even when no frame change is due.
            if (oAnim.m_SrcAnim.IsDirty() || (oAnim.m_CurrentTimer >= oAnim.m_CurrentFrameTime)) {
                
                bool bSingle = true;
                // Can pass several frames in one Update: with 0.04 frames and a timer at 0.1, it
                // advances twice and keeps 0.02. When the timer equals the frame time exactly,
                // nothing advances and the current frame is recopied.
                while (oAnim.m_CurrentTimer > oAnim.m_CurrentFrameTime) {

                    oAnim.m_CurrentTimer -= oAnim.m_CurrentFrameTime;
                    int newFrame = oAnim.m_CurrentFrame + 1;

                    if (newFrame >= oAnim.m_SrcAnim.GetFrameCount()) {

                        // A single-mode animation past its last frame blanks its channels, frees
                        // its slot and starts the next name in the chain with the same mode,
                        // speed, mask and callback; the callback runs only after the last name,
                        // with the status it still holds.
                        if (oAnim.m_PlaybackMode == PlaybackMode.PBM_SINGLE) {
                            if (m_ClearAfterLastFrame) {
                                foreach (int c in oAnim.m_SrcAnim.GetUsedChannelIDs()) {
                                    if (m_ChannelToUpdateList.IndexOf(c) == -1) {
                                        m_ChannelToUpdateList.Add(c);
                                    }
                                    ClearLEDChannel(c);
                                }
                            }

                            m_PlayingAnimationList[i] = null;

                            if (oAnim.m_AnimNames.Length > ++oAnim.m_AnimNamesIdx) {
                                PlayLEDAnimation(oAnim.m_AnimNames, oAnim.m_AnimNamesIdx, oAnim.m_PlaybackMode, 0, oAnim.m_Speed, oAnim.m_Mask, false, oAnim.GetAC);
                            }
                            else if (oAnim.GetAC != null) {
                                oAnim.GetAC(oAnim.m_AnimStatus);
                            }

                            oAnim = null;
                            break;
                        }

                        // A loop with one name wraps to frame 0; with several names it moves to
                        // the next name and wraps the index to 0, so the chain repeats without
                        // end.
                        if (oAnim.m_AnimNames.Length == 1)
                            newFrame = 0;
                        else {

                            if (oAnim.m_AnimNames.Length <= ++oAnim.m_AnimNamesIdx) {
                                oAnim.m_AnimNamesIdx = 0;
                            }

                            // The slot is freed before replaying, so IsLEDAnimationIsPlaying does
                            // not reject the next name; the new instance takes this slot or an
                            // earlier free one and starts on the next Update.
                            m_PlayingAnimationList[i] = null;
                            PlayLEDAnimation(oAnim.m_AnimNames, oAnim.m_AnimNamesIdx, oAnim.m_PlaybackMode, 0, oAnim.m_Speed, oAnim.m_Mask, false, oAnim.GetAC);

                            oAnim = null;
                            break;
                        }
                    }

                    // Only reached by a one-frame looping animation (frame 1 wraps to 0, which
                    // equals the current frame); then no recopy is needed.
                    if (oAnim.m_CurrentFrame == newFrame) {
                        bSingle = false;
                        break;
                    }

                    oAnim.m_CurrentFrame = newFrame;
                    oAnim.m_CurrentFrameTime = oAnim.m_SrcAnim.GetFrameDuration(oAnim.m_CurrentFrame);

                    // A zero-length frame would make the loop subtract 0 forever, so the timer
                    // resets and the frame is shown for one Update.
                    if (oAnim.m_CurrentFrameTime == 0) {
                        oAnim.m_CurrentTimer = 0;
                        break;
                    }
                }

                // The instance was replaced or finished inside the loop, so nothing is left to
                // copy.
                if (oAnim == null) { continue; }

                if (bSingle) {
                    foreach (int c in oAnim.m_SrcAnim.GetUsedChannelIDs()) {
                        if (m_ChannelToUpdateList.IndexOf(c) == -1) {
                            m_ChannelToUpdateList.Add(c);
                        }
                    }

                    oAnim.m_SrcAnim.CopyFrame(oAnim.m_CurrentFrame, m_ChannelBufferList, oAnim.m_Mask);
                }
            }
        }

        //We send the values to thread
        lock (m_Lock) {
            // Copies the list so the thread keeps a stable snapshot while the next Update clears
            // and rebuilds m_ChannelToUpdateList.
            m_ChannelToUpdateThreadList = new List<int>(m_ChannelToUpdateList);
            m_UpdateThread = true;
        }

    }
    /// <summary>
    /// Sets the stop flag under the lock, so the thread exits on its next poll, then blanks each
    /// channel buffer before closing the port.
    /// </summary>
    public override void OnDestroy()
    {
        lock (m_Lock) {
            m_StopThread = true;
        }

        if (m_LEDController != null) {
            for (int i = 0; i < m_ChannelBufferList.Count; ++i) {
                ClearLEDChannel(i);
            }

            m_LEDController.Close();
            m_LEDController = null;
        }

        base.OnDestroy();
    }

    /// <summary>
    /// Prefixes each name with the LED/Animations/ path; at the first name that fails it returns
    /// false, keeping the animations already added.
    /// </summary>
    public bool LoadAnimations(string[] ao_AnimationNameList)
    {
        foreach (string animName in ao_AnimationNameList) {
            LEDAnimation animBuffer = LEDAnimation.LoadAnimation("LED/Animations/" + animName);
            if (animBuffer == null) {
                return false;
            }

            m_LEDAnimationList.Add(animBuffer);
        }
        return true;
    }

    /// <summary>
    /// Wraps one name in a one-entry chain with no mask, so the mask covers the animation's used
    /// channels.
    /// </summary>
    public bool PlayLEDAnimation(string ao_Name, PlaybackMode ao_Mode, int ai_StartFrame = 0, float af_SpeedMultiplier = 1.0f, AnimCallback ao_CB = null)
    {
        string[] oNames = new string[] { ao_Name };
        return PlayLEDAnimation(oNames, 0, ao_Mode, ai_StartFrame, af_SpeedMultiplier, null, false, ao_CB);
    }

    public bool PlayLEDAnimation(string[] ao_Names, PlaybackMode ao_Mode, int ai_StartFrame = 0, float af_SpeedMultiplier = 1.0f, AnimCallback ao_CB = null)
    {
        return PlayLEDAnimation(ao_Names, 0, ao_Mode, ai_StartFrame, af_SpeedMultiplier, null, false, ao_CB);
    }

    /// <summary>
    /// Rejects an empty chain, an index past the end, a name already playing (so one animation
    /// never runs twice at once), an unknown name and an odd-length mask.
    /// </summary>
    public bool PlayLEDAnimation(string[] ao_Names, int ai_AnimIdx, PlaybackMode ao_Mode, int ai_StartFrame, float af_SpeedMultiplier, int[] ao_Mask, bool ab_UseMaskAsIgnore, AnimCallback ao_CB)
    {
        if ((ao_Names.Length == 0) || (ao_Names.Length <= ai_AnimIdx))
            return false;

        string sName = ao_Names[ai_AnimIdx];

        LEDAnimation findAnim = null;
        foreach (LEDAnimation LEDAnimation in m_LEDAnimationList) {
            if (LEDAnimation.GetName() == sName) {
                findAnim = LEDAnimation;
                break;
            }
        }

        if (IsLEDAnimationIsPlaying(sName)) { return false; }

        if (findAnim == null) {
            return false;
        }

        // Negative speed is clamped to 0, which freezes the animation on its start frame.
        if (af_SpeedMultiplier < 0.0f) {
            af_SpeedMultiplier = 0.0f;
        }

        // A start frame at or past the frame count falls back to frame 0.
        if (ai_StartFrame >= findAnim.GetFrameCount()) {
            ai_StartFrame = 0;
        }

        PlayingAnimation newAnim = new PlayingAnimation();
        newAnim.m_SrcAnim = findAnim;
        newAnim.m_CurrentTimer = 0;

        if (ao_Mode == PlaybackMode.PBM_SINGLE_PAUSED) {
            newAnim.m_PlaybackMode = PlaybackMode.PBM_SINGLE;
            newAnim.m_Paused = true;
        }
        else if (ao_Mode == PlaybackMode.PBM_LOOP_PAUSED) {
            newAnim.m_PlaybackMode = PlaybackMode.PBM_LOOP;
            newAnim.m_Paused = true;
        }
        else {
            newAnim.m_PlaybackMode = ao_Mode;
            newAnim.m_Paused = false;
        }

        if (ao_Mask != null) {
            // A mask is a flat list of (start, count) pairs, so its length must be even; e.g. a
            // 3-entry mask is rejected.
            int iPairCount = ao_Mask.Length / 2;
            if (iPairCount * 2 != ao_Mask.Length) {
                return false;
            }
        }

        if (!PrepareAnimationMask(newAnim, ao_Mask, ab_UseMaskAsIgnore)) {
            return false;
        }

        newAnim.m_Speed = af_SpeedMultiplier;
        newAnim.m_CurrentFrame = ai_StartFrame;
        newAnim.m_CurrentFrameTime = findAnim.GetFrameDuration(newAnim.m_CurrentFrame);

        newAnim.m_AnimNames = ao_Names;
        newAnim.m_AnimNamesIdx = ai_AnimIdx;

        // Adding a null callback leaves the event empty, so GetAC stays null.
        newAnim.m_AnimCallback += ao_CB;
        newAnim.m_AnimStatus = AnimStatus.AS_START;

        // Reuses the first free slot before growing the list, keeping the list no longer than the
        // most instances alive at once.
        for (int i = 0; i < m_PlayingAnimationList.Count; ++i) {
            if (m_PlayingAnimationList[i] == null) {
                m_PlayingAnimationList[i] = newAnim;
                newAnim = null;
                break;
            }
        }

        if (newAnim != null) {
            m_PlayingAnimationList.Add(newAnim);
        }

        return true;
    }

    /// <summary>
    /// Fails if the new name already exists or the source is missing; the loop keeps scanning, so
    /// the last entry matching the source name is used.
    /// </summary>
    public LEDStreamAnimation CreateStreamAnimation(string ao_Name, string ao_SrcAnimationName)
    {
        LEDAnimation findAnim = null;
        foreach (LEDAnimation LEDAnimation in m_LEDAnimationList) {
            if (LEDAnimation.GetName() == ao_Name) {
                return null;
            }
            if (LEDAnimation.GetName() == ao_SrcAnimationName) {
                findAnim = LEDAnimation;
            }
        }

        if (findAnim == null) { return null; }

        LEDStreamAnimation newAnim = new LEDStreamAnimation(ao_Name, findAnim);
        m_LEDAnimationList.Add(newAnim);

        return newAnim;
    }

    public LEDStreamAnimation CreateStreamAnimation(string ao_Name, int ai_FrameCount, int[] ao_ChannelIDList)
    {
        foreach (LEDAnimation LEDAnimation in m_LEDAnimationList) {
            if (LEDAnimation.GetName() == ao_Name) {
                return null;
            }
        }

        // Built against the full channel description, so the stream can address any channel in
        // ao_ChannelIDList.
        LEDStreamAnimation newSA = new LEDStreamAnimation(ao_Name, ai_FrameCount, m_ControllerChannelDescription.ToArray(), ao_ChannelIDList);
        m_LEDAnimationList.Add(newSA);

        return newSA;
    }

    /// <summary>
    /// Matches only instances whose runtime type is exactly LEDStreamAnimation.
    /// </summary>
    public LEDStreamAnimation FindStreamAnimation(string ao_Name)
    {
        for (int i = 0; i < m_LEDAnimationList.Count; ++i) {
            LEDAnimation anim = m_LEDAnimationList[i];
            if (anim.GetName() == ao_Name) {
                if (anim.GetType() == typeof(LEDStreamAnimation)) {
                    return (LEDStreamAnimation)anim;
                }
            }
        }

        return null;
    }

    /// <summary>
    /// Marks running instances AS_END so the next Update clears them and fires their callbacks,
    /// then removes the animation from the list.
    /// </summary>
    public bool DeleteStreamAnimation(string ao_Name)
    {
        for (int i = 0; i < m_LEDAnimationList.Count; ++i) {
            LEDAnimation anim = m_LEDAnimationList[i];
            if (anim.GetName() == ao_Name) {
                if (anim.GetType() == typeof(LEDStreamAnimation)) {
                    //Found ya !

                    //Kill instances
                    foreach (PlayingAnimation pa in m_PlayingAnimationList) {
                        if (pa != null) {
                            if (pa.m_SrcAnim == anim) {
                                pa.m_AnimStatus = AnimStatus.AS_END;
                            }
                        }
                    }

                    m_LEDAnimationList.Remove(anim);
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Masks are (start, count) pairs over the LED index, with a total equal to the sum of all
    /// channel counts. With no mask, ignore mode gives an empty mask and include mode gives {0, sum
    /// of used channel counts}, e.g. channels [100,50,80] using 1 and 2 give {0,130}. With a mask,
    /// ignore mode builds the complement, and include mode keeps pairs and trims them to the total.
    /// </summary>
    bool PrepareAnimationMask(PlayingAnimation ao_Animation, int[] ao_Mask, bool ab_IgnoreMask)
    {
        if (ao_Mask == null) {
            if (ab_IgnoreMask) {
                ao_Animation.m_Mask = new int[0];
            }
            else {
                ao_Animation.m_Mask = new int[2];
                foreach (int channelSrcID in ao_Animation.m_SrcAnim.GetUsedChannelIDs()) {
                    ao_Animation.m_Mask[1] += m_ControllerChannelDescription[channelSrcID];
                }
            }
        }
        else {
            int iTotalLEDCount = 0;
            foreach (int ledCount in m_ControllerChannelDescription) {
                iTotalLEDCount += ledCount;
            }

            if (ab_IgnoreMask) {
                //Create inclusive subset mask (insert in ledcountx2 size mask, exclude from 'ignored' elements)
                List<int> newMaskList = new List<int>();
                int iPrevMaskIndex = 0;
                // Complement trace, total 230 and ignore {10,5, 50,20}: adds (0,10), moves to 15,
                // adds (15,35), moves to 70, and the remainder step adds (70,160).
                for (int i = 0; i < ao_Mask.Length; i += 2) {
                    int iStart = ao_Mask[i];
                    int iCount = ao_Mask[i + 1];

                    // An unsorted pair stops the scan; the ranges found so far plus the remainder
                    // from the last end are kept.
                    if (iStart < iPrevMaskIndex) {
                        //Invalid mask (non sorted)
                        break;
                    }

                    int iInclusiveCount = iStart - iPrevMaskIndex;
                    if (iInclusiveCount > 0) {
                        //We can include new subset
                        newMaskList.Add(iPrevMaskIndex);
                        newMaskList.Add(iInclusiveCount);
                    }

                    iPrevMaskIndex = iStart + iCount;
                    if (iPrevMaskIndex >= iTotalLEDCount) {
                        break;
                    }
                }

                //Add remain as valid
                if (iPrevMaskIndex < iTotalLEDCount) {
                    newMaskList.Add(iPrevMaskIndex);
                    newMaskList.Add(iTotalLEDCount - iPrevMaskIndex);
                }

                ao_Animation.m_Mask = newMaskList.ToArray();
            }
            else {
                //Truncate values that doesn t fit with the LED count
                List<int> newMaskList = new List<int>();
                int validIdx = 0;
                for (int i = 0; i < ao_Mask.Length; i += 2) {
                    int iStart = ao_Mask[i];
                    int iCount = ao_Mask[i + 1];

                    // Include trace, total 230: {200,50} becomes {200,30}, and a pair starting at
                    // 240 ends the list.
                    if (iStart >= iTotalLEDCount) {
                        //Out of range, bye
                        break;
                    }

                    if ((iStart + iCount) > iTotalLEDCount) {
                        //Out of range, reduce to fit (add to list, no need to increase validIdx, and exit, this is the last valid)
                        newMaskList.Add(iStart);
                        newMaskList.Add(iTotalLEDCount - iStart);
                        break;
                    }

                    newMaskList.Add(iStart);
                    newMaskList.Add(iCount);

                    ++validIdx;
                }
                ao_Animation.m_Mask = newMaskList.ToArray();
            }
        }
        return true;
    }

    /// <summary>
    /// Returns false both when the animation is playing unpaused and when it is not playing.
    /// </summary>
    public bool IsAnimationPaused(string ao_Name)
    {
        PlayingAnimation animPA = GetPlayingAnimation(ao_Name);
        if (animPA != null) {
            return animPA.m_Paused;
        }
        return false;
    }

    public bool PauseAnimation(string ao_Name)
    {
        PlayingAnimation animPA = GetPlayingAnimation(ao_Name);
        if (animPA != null) {
            animPA.m_Paused = true;
            return true;
        }
        return false;
    }

    /// <summary>
    /// Returns 0 when the animation is not playing, the same value as frame 0.
    /// </summary>
    public int GetAnimationCurrentFrame(string ao_Name)
    {
        PlayingAnimation animPA = GetPlayingAnimation(ao_Name);
        if (animPA != null) {
            return animPA.m_CurrentFrame;
        }
        return 0;
    }

    /// <summary>
    /// Accepts a frame below the frame count and restarts that frame's timer from zero.
    /// </summary>
    public bool SetAnimationCurrentFrame(string ao_Name, int ai_NewFrame)
    {
        PlayingAnimation animPA = GetPlayingAnimation(ao_Name);
        if (animPA != null) {
            if (ai_NewFrame < animPA.m_SrcAnim.GetFrameCount()) {
                animPA.m_CurrentFrame = ai_NewFrame;
                animPA.m_CurrentTimer = 0;
                animPA.m_CurrentFrameTime = animPA.m_SrcAnim.GetFrameDuration(ai_NewFrame);
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// The new speed applies from the next Update's timer step.
    /// </summary>
    public bool SetAnimationPlaybackSpeed(string ao_Name, float af_NewSpeed)
    {
        PlayingAnimation animPA = GetPlayingAnimation(ao_Name);
        if (animPA != null) {
            animPA.m_Speed = af_NewSpeed;
            return true;
        }
        return false;
    }

    public bool DoesClearAfterLastFrame()
    {
        return m_ClearAfterLastFrame;
    }

    public void ClearAfterLastFrame(bool ab_Flag)
    {
        m_ClearAfterLastFrame = ab_Flag;
    }

    /// <summary>
    /// Returns the first non-null slot whose source name matches.
    /// </summary>
    PlayingAnimation GetPlayingAnimation(string ao_Name)
    {
        for (int i = 0; i < m_PlayingAnimationList.Count; ++i) {
            if (m_PlayingAnimationList[i] == null) { continue; }
            if (m_PlayingAnimationList[i].m_SrcAnim.GetName() == ao_Name) {
                return m_PlayingAnimationList[i];
            }
        }
        return null;
    }

    /// <summary>
    /// Zeroes the write-side pixel array of one channel; nothing is sent until the thread's next
    /// TouchChannels.
    /// </summary>
    void ClearLEDChannel(int ai_Channel)
    {
        if (m_LEDController != null) {
            try {
                LedControllerLib.LedProtocolTypes.PixelTy[] curLedArray = m_ChannelBufferList[ai_Channel].m_BufferedData[m_ChannelBufferList[ai_Channel].m_WriteIndex];
                for (int i = 0; i < curLedArray.Length; ++i) {
                    curLedArray[i].un8Red = 0x00;
                    curLedArray[i].un8Grn = 0x00;
                    curLedArray[i].un8Blue = 0x00;
                }
            }
            catch (System.Exception e) {
                string message = "==++> Maudite exception: Channel #" + ai_Channel.ToString();
                if (m_ChannelBufferList == null) {
                    message += "\nChannelDataList est NULL";
                }
                else {
                    message += "\nm_ChannelBufferList.Length = " + m_ChannelBufferList.Count.ToString();
                }

                throw e;
            }
        }
    }

    /// <summary>
    /// Only flags the first matching instance; Update does the clearing and callback on the next
    /// frame.
    /// </summary>
    public bool StopLEDAnimation(string ao_Name)
    {
        for (int i = 0; i < m_PlayingAnimationList.Count; ++i) {
            PlayingAnimation currentPA = m_PlayingAnimationList[i];
            if (currentPA == null) { continue; }

            if (currentPA.m_SrcAnim.GetName() == ao_Name) {
                currentPA.m_AnimStatus = AnimStatus.AS_END;
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Matches the whole chain in order, since a chain's current name changes while it plays.
    /// </summary>
    public bool StopLEDAnimation(string[] ao_Names)
    {
        for (int i = 0; i < m_PlayingAnimationList.Count; ++i) {
            PlayingAnimation currentPA = m_PlayingAnimationList[i];
            if (currentPA == null) { continue; }

            if (currentPA.m_AnimNames.Length != ao_Names.Length) { continue; }
            if (currentPA.m_AnimNames.SequenceEqual(ao_Names)) {
                currentPA.m_AnimStatus = AnimStatus.AS_END;
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Flags every live instance; all are cleared in the next Update.
    /// </summary>
    public void StopAllLEDAnimations()
    {
        for (int i = 0; i < m_PlayingAnimationList.Count; ++i) {
            PlayingAnimation currentPA = m_PlayingAnimationList[i];
            if (currentPA != null) {
                currentPA.m_AnimStatus = AnimStatus.AS_END;
            }
        }
    }

    /// <summary>
    /// Compares only the current name of each instance, not the rest of its chain.
    /// </summary>
    public bool IsLEDAnimationIsPlaying(string ao_Name)
    {
        foreach (PlayingAnimation currentPA in m_PlayingAnimationList) {
            if (currentPA == null) { continue; }

            if (currentPA.m_SrcAnim.GetName() == ao_Name) {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Black is returned when the animation is not playing.
    /// </summary>
    public Color GetAnimationCurrentAverageColor(string ao_Name)
    {
        foreach (PlayingAnimation currentPA in m_PlayingAnimationList) {
            if (currentPA == null) { continue; }

            if (currentPA.m_SrcAnim.GetName() == ao_Name) {
                return currentPA.m_SrcAnim.GetAverageColor(currentPA.m_CurrentFrame);
            }
        }
        return Color.black;
    }

    public Color GetAnimationCurrentWeightedColor(string ao_Name)
    {
        foreach (PlayingAnimation currentPA in m_PlayingAnimationList) {
            if (currentPA == null) { continue; }

            if (currentPA.m_SrcAnim.GetName() == ao_Name) {
                return currentPA.m_SrcAnim.GetWeightedColor(currentPA.m_CurrentFrame);
            }
        }
        return Color.black;
    }

    public Color GetAnimationMostUsedColor(string ao_Name)
    {
        foreach (PlayingAnimation currentPA in m_PlayingAnimationList) {
            if (currentPA == null) { continue; }

            if (currentPA.m_SrcAnim.GetName() == ao_Name) {
                return currentPA.m_SrcAnim.GetMostUsedColor();
            }
        }
        return Color.black;
    }

    /// <summary>
    /// Uses the given frame index, not the instance's current frame.
    /// </summary>
    public Color GetAnimationLEDColor(string ao_Name, int ai_FrameIndex, int ai_ChannelID, int ai_LEDIndex)
    {
        foreach (PlayingAnimation currentPA in m_PlayingAnimationList) {
            if (currentPA == null) { continue; }

            if (currentPA.m_SrcAnim.GetName() == ao_Name) {
                return currentPA.m_SrcAnim.GetLEDColor(ai_FrameIndex, ai_ChannelID, ai_LEDIndex);
            }
        }
        return Color.black;
    }
    /// <summary>
    /// Builds one strip entry per buffered channel, with its index, write-side pixels and LED
    /// count, and sends all of them in one SendPassThruMultiChannel call.
    /// </summary>
    void TouchChannels(List<int> ao_ChannelList)
    {
        if (m_LEDController != null) {
            //Update the channels

            LedControllerLib.LedProtocolTypes.RgbStripInfoTy[] ao_StripInfoList;
            ao_StripInfoList = new LedControllerLib.LedProtocolTypes.RgbStripInfoTy[m_ChannelBufferList.Count];

            for (int t = 0; t < m_ChannelBufferList.Count; ++t) {
                LEDBuffer oCh = m_ChannelBufferList[t];

                ao_StripInfoList[t].un8StripIdx = (byte)t;
                ao_StripInfoList[t].un8Pixel = oCh.m_BufferedData[oCh.m_WriteIndex];
                // The LED count is narrowed to short to fit the protocol field.
                ao_StripInfoList[t].un16NbOfLed = (short)ao_StripInfoList[t].un8Pixel.Length;
            }

            m_LEDController.SendPassThruMultiChannel(ao_StripInfoList);
        }
    }

    /// <summary>
    /// Holds m_Lock while sending, so Update's snapshot swap waits for a send to finish; the 4 ms
    /// sleep happens outside the lock.
    /// </summary>
    private void StartThread()
    {
        m_StopThread = false;

        while (true) {
            lock (m_Lock) {
                if (m_StopThread) {
                    break;
                }

                if (m_UpdateThread) {
                    m_UpdateThread = false;
                    TouchChannels(m_ChannelToUpdateThreadList);
                }
            }
            Thread.Sleep(4);
        }
    }

    /// <summary>
    /// Holds two pixel arrays per channel; the manager writes into m_WriteIndex, and Flip rotates
    /// the indexes.
    /// </summary>
    public class LEDBuffer
    {
        public int m_ReadIndex; //!< Index currently accessed by LED Manager
        public int m_WriteIndex; //!< Index currently accessed by Caller

        public List<LedControllerLib.LedProtocolTypes.PixelTy[]> m_BufferedData;

        public LEDBuffer(int ai_LEDCount)
        {
            m_ReadIndex = 0;
            // Starts with read on array 0 and write on array 1, so the two indexes never point at
            // the same array.
            m_WriteIndex = 1;

            m_BufferedData = new List<LedControllerLib.LedProtocolTypes.PixelTy[]>();

            m_BufferedData.Add(new LedControllerLib.LedProtocolTypes.PixelTy[ai_LEDCount]);
            m_BufferedData.Add(new LedControllerLib.LedProtocolTypes.PixelTy[ai_LEDCount]);

        }

        /// <summary>
        /// The read side takes the last write array and the write side advances with wrap-around:
        /// with two arrays, (0,1) becomes (1,0) and then (0,1) again.
        /// </summary>
        public void Flip()
        {
            m_ReadIndex = m_WriteIndex;
            if (++m_WriteIndex >= m_BufferedData.Count) {
                m_WriteIndex = 0;
            }
        }
    }
}
