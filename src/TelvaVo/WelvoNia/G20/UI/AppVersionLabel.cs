/*
 * Writes the serialized prefix followed by Application.version into this object's text once, at
 * Start.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace TelvaVo.WelvoNia.G20.UI {
    public class AppVersionLabel : MonoBehaviour
    {
        [SerializeField]
        private string prefix;
        private void Start()
        {
            // A TextMeshProUGUI component takes precedence over a legacy Text; with neither
            // present, nothing is written.
            if (GetComponent<TextMeshProUGUI>())
            {
                GetComponent<TextMeshProUGUI>().text = prefix + Application.version;
            }
            else if (GetComponent<Text>())
            {
                GetComponent<Text>().text = prefix + Application.version;
            }
        }
    }
}
