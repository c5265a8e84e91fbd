/*
 * A clickable package in the scene that moves along the zone trigger it overlaps, and only while
 * the simulation is playing. Each click toggles its selection and raises SelectionChanged, which
 * the dispenser uses to keep at most one package selected. Despawn disables the collider, raises
 * Despawning once, plays the leave animation and destroys the object three seconds later. Start
 * fetches the animator and the delete button, so it must run before any clicks or despawns.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace TelvaVo.WelvoNia.G20
{
    public class Package : MonoBehaviour, IPointerClickHandler
    {
        #region Fields

        [SerializeField] private PackageSize size;

        private Animator animator;
        /// <summary>
        /// The zone whose trigger was most recently entered; its speed and direction drive movement
        /// in Update.
        /// </summary>
        private Zone currentZone;
        private Vector3 spawnPosition;
        /// <summary>
        /// Makes Despawn run only once, so the event, the animation and the destroy timer are not
        /// repeated.
        /// </summary>
        private bool destructionInProgress;
        private bool selected;
        private Button deleteButton;

        #endregion

        #region Events

        public event EventHandler<PackageEventArgs> SelectionChanged;
        public event EventHandler<PackageEventArgs> Despawning;

        #endregion

        #region Properties

        public PackageSize Size
        {
            get { return size; }
            private set { size = value; }
        }

        #endregion

        #region Methods

        private void Start()
        {
            animator = GetComponent<Animator>();
            // Captured before any movement, so Reset returns the package to where it was
            // instantiated.
            spawnPosition = transform.position;
            Spawn();

            deleteButton = GetComponentInChildren<Button>();
            deleteButton.onClick.AddListener(OnDeleteButtonClicked);
        }

        private void Update()
        {
            if (Simulation.Instance.PlaybackState == PlaybackState.Playing)
            {
                // A stopped zone, with speed 0, leaves the package standing still.
                if (currentZone && currentZone.CurrentSpeed > 0)
                {
                    // Moves at speed units per second; for example, a CurrentSpeed of 0.3 over a
                    // 0.02 s frame moves it 0.006 units along the direction.
                    transform.position += currentZone.AccelerationDirection * currentZone.CurrentSpeed * Time.deltaTime;
                }
            }
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            selected = !selected;
            UpdateSelectedState();
        }

        private void UpdateSelectedState()
        {
            animator.SetBool("select", selected);

            if (SelectionChanged != null)
            {
                SelectionChanged(this, new PackageEventArgs(this));
            }
        }

        public void Deselect()
        {
            selected = false;
            UpdateSelectedState();
        }

        private void OnTriggerEnter(Collider other)
        {
            if (other.GetComponent<Zone>())
            {
                // Entering a second zone replaces the first, even before the first has been
                // exited.
                currentZone = other.GetComponent<Zone>();
            }
        }

        private void OnTriggerExit(Collider other)
        {
            // Clears only when leaving the tracked zone, so exiting an older overlapping zone
            // keeps the newer one.
            if (currentZone == other.GetComponent<Zone>())
            {
                currentZone = null;
            }
        }

        private void Spawn()
        {
            if (animator)
            {
                animator.SetBool("spawn", true);
            }
        }

        public void Despawn()
        {
            if (!destructionInProgress)
            {
                destructionInProgress = true;
                // With the collider disabled, no further trigger callbacks reach this package
                // while its animation plays.
                GetComponent<Collider>().enabled = false;

                // Clearing the zone makes Update stop moving the package at once.
                currentZone = null;

                if (Despawning != null)
                {
                    Despawning(this, new PackageEventArgs(this));
                }

                if (animator)
                {
                    animator.SetBool("spawn", false);
                }

                StartCoroutine(DestroyAfterSeconds(3));
            }
        }

        /// <summary>
        /// Waits for the given amount of time before destroying this Package.
        /// This is used for the destruction animation to play.
        /// </summary>
        /// <param name="seconds">The coundown duration in seconds before the Package is destroyed</param>
        /// <returns></returns>
        private IEnumerator DestroyAfterSeconds(float seconds)
        {
            yield return new WaitForSeconds(seconds);
            Destroy(gameObject);
        }

        private void OnDeleteButtonClicked()
        {
            // Removing the listeners makes further clicks on the button do nothing during the
            // three-second destroy delay.
            deleteButton.onClick.RemoveAllListeners();
            Despawn();
        }

        public bool IsDespawning()
        {
            return destructionInProgress;
        }

        public bool IsSelected()
        {
            return selected;
        }

        /// <summary>
        /// Restores the spawn position and a zero rotation; selection, zone and despawn state stay
        /// as they are.
        /// </summary>
        public void Reset()
        {
            transform.position = spawnPosition;
            transform.rotation = Quaternion.identity;
        }

        #endregion
    }
}
