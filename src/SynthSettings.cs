/*
 * Holds synthesizer presets and an ordered list of them shaped for XML serialization.
 * SynthSettings carries one preset's parameters, raising PropertyChanged from every setter except
 * name and freq, and offers a field-by-field copy and a value comparison. SynthSettingsList keeps
 * presets in order with a private cursor that NextSetting, PrevSetting, AddPreset and DeletePreset
 * move within the list bounds; GetInitialPreset ignores that cursor and returns the first entry.
 * DeletePreset finds its target with the value comparison, while OverwritePreset matches by name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using System.Xml.Serialization;

namespace Wobbulator
{
    public class SynthSettingsList
    {
        private int m_index;
        /// <summary>
        /// XmlElement on the list writes each preset as its own settingsList element with no
        /// wrapping element.
        /// </summary>
        [XmlElement]
        public List<SynthSettings> settingsList { get; set; }

        private int index
        {
            get
            {
                return m_index;
            }
            set
            {
                // Out-of-range values are ignored rather than clamped, so on an empty list even 0
                // is rejected and m_index keeps its previous value.
                if (value < settingsList.Count && value >= 0)
                {
                    m_index = value;
                }
            }
        }


        public SynthSettingsList()
        {
            settingsList = new List<SynthSettings>();
            // The list is still empty here, so this assignment is rejected; m_index is 0 only as
            // the field default.
            index = 0;
        }
        public SynthSettings GetInitialPreset()
        {
            // Returns null on an empty list, which App uses to fall back to a new default preset.
            if (settingsList.Count > 0)
            {
                return settingsList[0];
            }
            return null;
        }
        public SynthSettings NextSetting()
        {
            // Stops at the last entry instead of wrapping, returning the same preset again; on an
            // empty list the indexer throws ArgumentOutOfRangeException.
            if (index + 1 < settingsList.Count)
            {
                index += 1;
            }
            return settingsList[index];
        }
        public SynthSettings PrevSetting()
        {
            // Likewise stops at the first entry; from index 0 it returns preset 0 again.
            if (index - 1 >= 0)
            {
                index -= 1;
            }
            return settingsList[index];
        }

        public void AddPreset(SynthSettings preset)
        {
            // The new preset, added last, becomes the current one.
            settingsList.Add(preset);
            index = settingsList.Count - 1;
        }
        /// <summary>
        /// Removes the first preset equal by value and returns the preset before it, or the new first
        /// preset (null when none is left) when it was at position 0.
        /// </summary>
        public SynthSettings DeletePreset(SynthSettings preset)
        {
            if (settingsList.Count == 0)
            {
                return null;
            }
            // lastPreset trails one entry behind the scan, so when a match is found at i it holds
            // entry i - 1.
            SynthSettings lastPreset = settingsList[0];
            for (int i = 0; i < settingsList.Count; i++)
            {
                SynthSettings p = settingsList[i];
                if (preset.Equals(p))
                {
                    // Remove compares by reference because SynthSettings does not override
                    // Equals(object); p is the very object just matched, so entry i is removed.
                    settingsList.Remove(p);
                    //preset exists. set index to previous value.
                    if (i > 0)
                    {
                        index = i - 1;
                    }
                    else
                    {
                        index = 0;
                        // For example, deleting the only preset leaves the list empty, the index
                        // assignment is ignored and null is returned.
                        lastPreset = GetInitialPreset();
                    }
                    return lastPreset;
                }
                lastPreset = p;
            }
            // With no match, the loop leaves lastPreset at the final entry, so that preset is
            // returned and nothing is removed.
            return lastPreset;
        }
        public void OverwritePreset(SynthSettings preset)
        {
            for (int i = 0; i < settingsList.Count; i++)
            {
                SynthSettings p = settingsList[i];
                // Every entry with the same name is replaced in place, keeping its position; if no
                // name matches nothing is added.
                if (preset.name.Equals(p.name))
                {
                    settingsList.RemoveAt(i);
                    settingsList.Insert(i, preset);
                }
            }
        }
    }
    public class SynthSettings : INotifyPropertyChanged
    {
        /// <summary>
        /// name and freq are plain auto-properties and raise no PropertyChanged.
        /// </summary>
        [XmlElement]
        public string name { get; set; }
        [XmlElement]
        public float freq { get; set; }
        [XmlElement]
        public double minFreq { get { return m_minFreq; } set { m_minFreq = value; NotifyPropertyChanged("minFreq"); } }
        [XmlElement]
        public double volume { get { return m_volume; } set { m_volume = value; NotifyPropertyChanged("volume"); } }
        [XmlElement]
        public double a { get { return m_a; } set { m_a = value; NotifyPropertyChanged("a"); } }
        [XmlElement]
        public double d { get { return m_d; } set { m_d = value; NotifyPropertyChanged("d"); } }
        [XmlElement]
        public double s { get { return m_s; } set { m_s = value; NotifyPropertyChanged("s"); } }
        [XmlElement]
        public double r { get { return m_r; } set { m_r = value; NotifyPropertyChanged("r"); } }
        [XmlElement]
        public bool doSine { get { return m_doSine; } set { m_doSine = value; NotifyPropertyChanged("doSine"); } }
        [XmlElement]
        public bool doSquare { get { return m_doSquare; } set { m_doSquare = value; NotifyPropertyChanged("doSquare"); } }
        [XmlElement]
        public bool doSaw { get { return m_doSaw; } set { m_doSaw = value; NotifyPropertyChanged("doSaw"); } }
        [XmlElement]
        public bool doBounce { get { return m_doBounce; } set { m_doBounce = value; NotifyPropertyChanged("doBounce"); } }
        [XmlElement]
        public double vibRate { get { return m_vibRate; } set { m_vibRate = value; NotifyPropertyChanged("vibRate"); } }
        [XmlElement]
        public double vibDepth { get { return m_vibDepth; } set { m_vibDepth = value; NotifyPropertyChanged("vibDepth"); } }
        [XmlElement]
        public bool doFilter { get { return m_doFilter; } set { m_doFilter = value; NotifyPropertyChanged("doFilter"); } }
        [XmlElement]
        public double cutoff { get { return m_cutoff; } set { m_cutoff = value; NotifyPropertyChanged("cutoff"); } }
        [XmlElement]
        public double res { get { return m_res; } set { m_res = value; NotifyPropertyChanged("res"); } }
        [XmlElement]
        public double sweep { get { return m_sweep; } set { m_sweep = value; NotifyPropertyChanged("sweep"); } }
        [XmlElement]
        public bool doTremolo { get { return m_doTremolo; } set { m_doTremolo = value; NotifyPropertyChanged("doTremolo"); } }
        [XmlElement]
        public double tremRate { get { return m_tremRate; } set { m_tremRate = value; NotifyPropertyChanged("tremRate"); } }
        [XmlElement]
        public double tremDepth { get { return m_tremDepth; } set { m_tremDepth = value; NotifyPropertyChanged("tremDepth"); } }
        [XmlElement]
        public int tremGap { get { return m_tremGap; } set { m_tremGap = value; NotifyPropertyChanged("tremGap"); } }
        public SynthSettings()
        {
            volume = 30;
            a = d = s = r = 10;
            minFreq = 0;

            vibRate = 2;
            vibDepth = 0;

            // doSaw and doBounce are left false, so the default preset enables sine and square
            // only.
            doSine = true;
            doSquare = true;

            // res and cutoff are overwritten below, so the defaults end up res 9, cutoff 4 and
            // sweep 1.
            res = cutoff = sweep = 1;

            tremRate = 0;
            tremDepth = 10;
            tremGap = 2;

            doFilter = true;
            doTremolo = true;

            res = 9;
            cutoff = 4;

            name = "Default";
        }
        /// <summary>
        /// Copies every serialized property except freq, which stays 0 in the copy; no listener can
        /// be attached yet, so the setters' notifications go nowhere.
        /// </summary>
        public SynthSettings(SynthSettings newPreset)
        {
            volume = newPreset.volume;
            a = newPreset.a;
            d = newPreset.d;
            s = newPreset.s;
            r = newPreset.r;
            minFreq = newPreset.minFreq;
            vibRate = newPreset.vibRate;
            vibDepth = newPreset.vibDepth;
            doSaw = newPreset.doSaw;
            doSine = newPreset.doSine;
            doSquare = newPreset.doSquare;
            doBounce = newPreset.doBounce;
            doFilter = newPreset.doFilter;
            res = newPreset.res;
            cutoff = newPreset.cutoff;
            sweep = newPreset.sweep;
            doTremolo = newPreset.doTremolo;
            tremDepth = newPreset.tremDepth;
            tremRate = newPreset.tremRate;
            tremGap = newPreset.tremGap;
            name = newPreset.name;
        }
        /// <summary>
        /// Compares name and the numeric and waveform fields by exact equality; volume, freq,
        /// doFilter and doTremolo are not compared, so presets differing only there count as equal.
        /// This overload leaves Equals(object) unchanged, so collections still compare by
        /// reference.
        /// </summary>
        public bool Equals(SynthSettings other)
        {
            if (other == null)
            {
                return false;
            }
            return (this.a == other.a && this.d == other.d && this.s == other.s && this.r == other.r
                && this.minFreq == other.minFreq && this.vibRate == other.vibRate && this.vibDepth == other.vibDepth && this.name == other.name
                && this.doSaw == other.doSaw && this.doSine == other.doSine && this.doSquare == other.doSquare
                && this.doBounce == other.doBounce && this.res == other.res && this.cutoff == other.cutoff
                && this.sweep == other.sweep && this.tremDepth == other.tremDepth && this.tremRate == other.tremRate && this.tremGap == other.tremGap);
        }
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Backing fields for the notifying properties; each starts at 0 or false until a
        /// constructor sets it.
        /// </summary>
        private double m_minFreq;
        private double m_volume;
        private double m_a;
        private double m_d;
        private double m_s;
        private double m_r;
        private bool m_doSine;
        private bool m_doSquare;
        private bool m_doSaw;
        private bool m_doBounce;
        private double m_vibRate;
        private double m_vibDepth;
        private bool m_doFilter;
        private double m_cutoff;
        private double m_res;
        private double m_sweep;
        private bool m_doTremolo;
        private double m_tremRate;
        private double m_tremDepth;
        private int m_tremGap;
        public void NotifyPropertyChanged(string propertyName)
        {
            // The null check skips raising when nothing has subscribed, as during construction.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
