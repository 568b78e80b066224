/*
 * Drives exposed parameters of an audio mixer along animation curves while it plays. Play restarts
 * the clock and clears each entry's finished flag; Update advances the clock by frame time,
 * evaluates every unfinished curve at that time, clamps the result to 0..1, scales it into the
 * entry's min..max range and writes it to the mixer by name. An entry is marked finished, and its
 * curve's end value written, once the clock reaches its curve's last key, and pausing freezes the
 * clock because IsPlaying is false while paused.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;

namespace DRAVATRO.Audio {
    [Serializable]
    public class AudioParameter : AudioEventInterface
    {
        [Serializable]
        public class ModifiableAudioParameter
        {
            public string m_Name;
            public float m_MinValue;
            public float m_MaxValue;
            /// <summary>
            /// Default curve rises from 0 to 1 over the first second of play.
            /// </summary>
            public AnimationCurve m_Curve = AnimationCurve.Linear(0f, 0f, 1f, 1f);
            public bool m_IsOver = false;
        }

        public List<ModifiableAudioParameter> m_ModifiableAudioParameters;
        /// <summary>
        /// Maps a name prefix to a two-element array, index 0 the minimum and index 1 the maximum,
        /// read by GetParamMinMaxValues.
        /// </summary>
        public Dictionary<string, float[]> m_ParameterTypes;
        public AudioMixerGroup m_AudioMixer;
        
        private float m_Time = 0f;
        private bool m_IsPlaying = false;

        public AudioParameter()
        {
            var l_ParameterTypes = new Dictionary<string, float[]>();

            l_ParameterTypes.Add("pit", new float[] { 0.01f, 10f });
            l_ParameterTypes.Add("vol", new float[] { -80f, 20f });
            l_ParameterTypes.Add("thr", new float[] { -80f, 0f });
            l_ParameterTypes.Add("rat", new float[] { 0.2f, 10f });

            m_ParameterTypes = l_ParameterTypes;

            m_ModifiableAudioParameters = new List<ModifiableAudioParameter>();
        }

        protected override void Awake()
        {
            base.Awake();
        }

        protected void Update()
        {

            if (IsPlaying())
            {
                m_Time += Time.deltaTime;
                for (int i = 0; i < m_ModifiableAudioParameters.Count; i++)
                {
                    if(m_ModifiableAudioParameters[i].m_IsOver) { continue; }
                    // Compares with the time of the last key, so a curve with keys at 0 and 2 is
                    // applied for two seconds of play.
                    float l_EndTime = m_ModifiableAudioParameters[i].m_Curve.keys[m_ModifiableAudioParameters[i].m_Curve.keys.Length - 1].time;
                    if (m_Time < l_EndTime)
                    {
                        try
                        {
                            Debug.Log(m_ModifiableAudioParameters[i].m_Name + " : " + (Mathf.Clamp01(m_ModifiableAudioParameters[i].m_Curve.Evaluate(m_Time)) * (m_ModifiableAudioParameters[i].m_MaxValue - m_ModifiableAudioParameters[i].m_MinValue) + m_ModifiableAudioParameters[i].m_MinValue).ToString());
                            // Example: a curve value of 0.5 with a range of -80..0 writes -40. Any
                            // exception is logged and the loop goes on to the next parameter.
                            SetMixerValue(m_ModifiableAudioParameters[i], m_Time);
                        }
                        catch (Exception e) { Debug.LogException(e); }
                    }
                    else
                    {
                        m_ModifiableAudioParameters[i].m_IsOver = true;
                        try
                        {
                            SetMixerValue(m_ModifiableAudioParameters[i], l_EndTime);
                        }
                        catch (Exception e) { Debug.LogException(e); }
                    }
                }
            }
        }

        /// <summary>
        /// Writes the entry's curve value at the given time, scaled into its min..max range, and
        /// warns when the mixer does not expose the parameter.
        /// </summary>
        private void SetMixerValue(ModifiableAudioParameter i_Parameter, float i_Time)
        {
            if (!m_AudioMixer.audioMixer.SetFloat(i_Parameter.m_Name, Mathf.Clamp01(i_Parameter.m_Curve.Evaluate(i_Time)) * (i_Parameter.m_MaxValue - i_Parameter.m_MinValue) + i_Parameter.m_MinValue))
                Debug.LogWarning("Can't set mixer parameter : " + i_Parameter.m_Name + ".");
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
        }

        public override AudioEventInterface Play(GameObject i_GameObject = null)
        {
            base.Play(i_GameObject);

            m_IsPlaying = true;
            enabled = true;

            // Playing while paused resumes without resetting the clock; otherwise every curve
            // starts again from time 0.
            if (m_Pause)
            {
                Resume();
            }
            else
            {
                m_Time = 0f;
                for (int i = 0; i < m_ModifiableAudioParameters.Count; i++)
                {
                    m_ModifiableAudioParameters[i].m_IsOver = false;
                }
            }

            return this;
        }

        public override void Stop(GameObject i_GameObject)
        {
            // Disables Update and clears the playing flag; the clock is only reset by the next
            // non-paused Play.
            enabled = false;
            base.Stop(i_GameObject);
            m_IsPlaying = false;
        }

        public override void Pause()
        {
            base.Pause();
        }

        public override bool IsPlaying()
        {
            // False while paused, which also halts the clock in Update.
            return m_IsPlaying && !m_Pause;
        }

        public override bool IsLooping()
        {
            return false;
        }

        public void GetParamMinMaxValues(ModifiableAudioParameter m_Param)
        {
            float[] values;
            // The type key is the text before the first underscore, so "vol_A" takes the "vol"
            // range of -80..20; an unknown prefix leaves the current range and only logs.
            var name = m_Param.m_Name.Split('_');

            if (m_ParameterTypes.TryGetValue(name[0], out values))
            {
                m_Param.m_MinValue = values[0];
                m_Param.m_MaxValue = values[1];
            }
            else
            {
                Debug.Log("Can't find parameter type : " + name[0] + ".");
            }
        }
    }
}
