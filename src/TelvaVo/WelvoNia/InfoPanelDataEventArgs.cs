/*
 * Carries one InfoPanelData to event handlers; the value is fixed at construction.
 */
using UnityEngine;

namespace TelvaVo.WelvoNia
{
    public class InfoPanelDataEventArgs
    {
        public G20.InfoPanelData Data { get; private set; }

        public InfoPanelDataEventArgs(G20.InfoPanelData data)
        {
            Data = data;
        }
    }
}
