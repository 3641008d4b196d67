/*
 * Runs one home level: it keeps the rooms and the current room, moves the player between rooms
 * through doors behind a black camera fade, and tracks objectives whose requirements name other
 * objectives. Start loads the saved gem flag, fades in from black at the default room, routes the
 * player's arrival event to door passing, and makes each objective's completion check whether all
 * are done, which calls Win. Win and Fail hand the ending to GameManager.FinishLevel; a win with
 * no wrong choices first sets and saves the gem flag and plays the gem animation. Clicks are
 * locked through Selectable around every fade and timed sequence and unlocked when it ends.
 */
using UnityEngine;
using System.Collections;
using KidsApp.Core.Player;
using System;
using KidsApp.UI;
using GAF;
using GAF.Core;
using Sh.Tools;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using Selectable = Sh.Tools.Selectable;

namespace KidsApp.Core.Home
{
    public class HomeManager : MonoBehaviour
    {
        /// <summary>
        /// Attribute for serialized fields that carries a showLabel flag, true unless false is
        /// passed; requirements uses it with false.
        /// </summary>
        public class ObjectiveAttribute : PropertyAttribute
        {
            public bool showLabel;

            public ObjectiveAttribute(bool showLabel = true)
            {
                this.showLabel = showLabel;
            }
        }

        /// <summary>
        /// One task of the level, set up in the inspector; it can only be completed after every
        /// objective named in requirements is done.
        /// </summary>
        [Serializable]
        public struct Objective
        {
            public string name;
            /// <summary>
            /// A bad objective can never be completed: every call to Do counts a wrong choice and
            /// returns false.
            /// </summary>
            public bool isBad;
            public float approveDelay;
            /// <summary>
            /// Each name is looked up with FindObjective, so a name that matches no objective makes
            /// Do throw ArgumentException.
            /// </summary>
            [Objective(false)]
            public string[] requirements;
            public UnityEngine.Events.UnityEvent onDone;

            public bool isDone { get; private set; }
            /// <summary>
            /// Static, so one count is shared by all objectives; Start resets it to zero and Win
            /// awards the gem only if it is still zero.
            /// </summary>
            public static int totalWrongChoices { get; set; }

            /// <summary>
            /// Requirements are checked before isBad, and the method returns at the first failure,
            /// so each refused attempt adds exactly one wrong choice. Example: requirements {"A"}
            /// with A not done on a bad objective gives one wrong choice, not two. On success
            /// isDone is set before onDone runs.
            /// </summary>
            public bool Do()
            {
                foreach (var r in requirements)
                {
                    if (!HomeManager.current.FindObjective(r).isDone)
                    {
                        totalWrongChoices++;
                        return false;
                    }
                }
                if (isBad) {
                    totalWrongChoices++;
                    return false;
                }
                isDone = true;

                onDone.Invoke();

                return true;
            }
        }

        public AudioClip sfxWin;
        public AudioClip sfxFail;

        /// <summary>
        /// Texts handed to GameManager.FinishLevel for a win and for a failure.
        /// </summary>
        public string msgWin = "!ﺕﺰﻓ ﺪﻘﻟ ،ﺖﻨﺴﺣﺃ";
        public string msgFail = "!ﺕﺮﺴﺧ ﺪﻘﻟ";

        public HomePlayer player;
        public GemAnimation gemAnimation;
        public Stopwatch stopwatch;

        /// <summary>
        /// Seconds for one camera fade in FadeCamera; WaitForBrushingTeeth changes it to 3 for its
        /// own fades and restores it afterwards.
        /// </summary>
        public float fadeDuration = 1f;
        public Image cameraFadeImage;
        public GAFBakedMovieClip gafWatchingTV;
        /// <summary>
        /// gafDuration is the whole GAF show including a fade in and a fade out of gafFadeDuration
        /// each; the hold between is gafDuration minus twice gafFadeDuration, with the defaults 5 -
        /// 0.6 = 4.4 seconds.
        /// </summary>
        [Header("Sitting and Watching TV:")]
        public float gafFadeDuration = 0.3f;
        public float gafDuration = 5f;

        [Space]
        public Room[] rooms;
        /// <summary>
        /// Room the level starts in; its defaultPosition is where WaitForInitTransition places the
        /// player.
        /// </summary>
        public Room defaultRoom;
        public Objective[] objectives;

        public Room currentRoom { get; private set; }

        private static HomeManager _current;
        /// <summary>
        /// Found by the "HomeManager" tag the first time it is read while the cache is empty;
        /// OnDestroy clears the cache so a reloaded scene finds its own instance.
        /// </summary>
        public static HomeManager current
        {
            get
            {
                if (!_current)
                {
                    _current = GameObject.FindGameObjectWithTag("HomeManager").GetComponent<HomeManager>();
                }
                return _current;
            }
        }

        private void Awake()
        {
        }

        /// <summary>
        /// Clears the door cache and the static instance so neither points at objects of a
        /// destroyed scene.
        /// </summary>
        private void OnDestroy()
        {
            Door.ClearDoorsCache();
            _current = null;
        }

        /// <summary>
        /// Any click lock left from before is reset and clicks are locked before anything else;
        /// StartGame unlocks them for play.
        /// </summary>
        void Start()
        {
            Selectable.ResetLockClick();
            Selectable.LockClick();
            LoadGame();

            // The counter is static, so it would otherwise keep its value across RestartGame's
            // scene reload.
            Objective.totalWrongChoices = 0;

            // The default room's camera limits are applied before the first fade-in starts.
            currentRoom = defaultRoom;
            currentRoom.SetCameraConstraints();
            StartCoroutine(WaitForInitTransition());

            player.onReachDestination += onPlayerReachDestination;
            // Each objective's onDone gets a listener that calls Win as soon as every objective in
            // the array reports isDone.
            Array.ForEach(objectives, o =>
            {
                o.onDone.AddListener(() =>
                {
                    if (Array.TrueForAll(objectives, ob => ob.isDone))
                    {
                        Win();
                    }
                });
            });
        }

        /// <summary>
        /// Resumes first if the game is paused, then reloads the active scene by name, which builds
        /// a new manager whose Start runs again.
        /// </summary>
        public void RestartGame()
        {   
            if (GameManager.Current.IsGamePaused)
            {
                GameManager.Current.ResumeGame();
            }

            SceneManager.LoadScene(SceneManager.GetActiveScene().name);
        }

        /// <summary>
        /// Shows the in-game menu button and lets clicks through, which begins play.
        /// </summary>
        public void StartGame()
        {
            GameManager.Current.ShowBtnInGameMenu(true);

            Selectable.UnlockClick();
        }

        /// <summary>
        /// Clicks are locked first; a still-running stopwatch is stopped and counts as a win, while
        /// a stopwatch that is no longer timing means a failure.
        /// </summary>
        public void StopGame()
        {
            Selectable.LockClick();
            
            if (stopwatch.timing)
            {
                stopwatch.StopTiming();
                Win();
            }
            else
            {
                Fail();
            }
        }

        /// <summary>
        /// With no wrong choices the gem flag is set to 1 and saved, the gem animation plays, and
        /// only then the level finishes; otherwise the level finishes at once. Both paths play
        /// sfxWin in the callback given to FinishLevel.
        /// </summary>
        void Win()
        {
            var gm = GameManager.Current;
            if(Objective.totalWrongChoices == 0)
            {
                StoreManager.FIELD_SVG_HOME_GEMS_ACHIEVED.Value = 1;
                SaveGame();
                
                StartCoroutine(PlayGemAnimation(() =>
                {
                    StartCoroutine(gm.FinishLevel(msgWin, () =>
                    {
                        gm.audioMenuSfx.PlayOneShot(sfxWin);
                    }));
                }));
            }
            else
            {
                StartCoroutine(gm.FinishLevel(msgWin, () =>
                {
                    gm.audioMenuSfx.PlayOneShot(sfxWin);
                }));
            }
        }

        void Fail()
        {
            var gm = GameManager.Current;
            StartCoroutine(gm.FinishLevel(msgFail, () =>
            {
                gm.audioMenuSfx.PlayOneShot(sfxFail);
            }));
        }

        /// <summary>
        /// Waits 2 seconds, triggers Show on the gem's Animator, waits 2 more, then runs
        /// nextAction, so the finish starts about 4 seconds after Win.
        /// </summary>
        IEnumerator PlayGemAnimation(Action nextAction)
        {
            yield return new WaitForSeconds(2f);
            gemAnimation.GetComponent<Animator>().SetTrigger("Show");
            yield return new WaitForSeconds(2f);
            nextAction();
        }

        void SaveGame()
        {
            StoreManager.FIELD_SVG_HOME_GEMS_ACHIEVED.SaveIfChanged();
        }

        void LoadGame()
        {
            StoreManager.FIELD_SVG_HOME_GEMS_ACHIEVED.Load();
        }

        /// <summary>
        /// Only a Door target whose CanPassDoor allows it changes the room; other targets are
        /// ignored here.
        /// </summary>
        void onPlayerReachDestination()
        {
            var target = player.target.transform;
            if(target)
            {
                var door = target.GetComponent<Door>();
                if(door && door.CanPassDoor())
                {
                    PassDoor(door);
                }
            }
        }

        /// <summary>
        /// Returns the first room whose doors array contains the door, or null when none does.
        /// </summary>
        public Room FindRoomByDoor(Door value)
        {
            foreach(var r in rooms)
            {
                if(Array.IndexOf(r.doors, value) != -1) // found...
                {
                    return r;
                }
            }
            return null;
        }

        /// <summary>
        /// Returns false with nothing changed when the door has no target door. Otherwise the exit
        /// and enter hooks run and currentRoom switches at once, while the player is moved only in
        /// the middle of the fade.
        /// </summary>
        public bool PassDoor(Door door)
        {
            var oldRoom = currentRoom;

            if (!door.targetDoor) return false;
            var newRoom = FindRoomByDoor(door.targetDoor);

            oldRoom.OnRoomExit();
            currentRoom = newRoom;
            newRoom.OnRoomEntered();
            
            // A transition already running is stopped, with its fade and its click lock, so two
            // fades never fight over cameraFadeImage.
            if(waitForRoomTransition != null)
            {
                StopCoroutine(waitForRoomTransition);
                StopCoroutine(cameraFading);
                Selectable.UnlockClick();
            }
            // The running enumerator is stored so a later PassDoor can stop it.
            StartCoroutine(waitForRoomTransition = WaitForRoomTransition(oldRoom, newRoom, door));
            return true;
        }

        /// <summary>
        /// The fade image is set to black and the player placed at the default room before the
        /// fade-in, so the first visible frame already shows the player there.
        /// </summary>
        IEnumerator WaitForInitTransition()
        {
            Selectable.LockClick();

            cameraFadeImage.color = Color.black;
            RepositionPlayer(defaultRoom.defaultPosition);

            yield return StartCoroutine(FadeCamera(true));

            Selectable.UnlockClick();
        }

        /// <summary>
        /// Both fields hold running enumerators so PassDoor can stop them; waitForRoomTransition
        /// goes back to null when a room transition finishes.
        /// </summary>
        IEnumerator waitForRoomTransition;
        IEnumerator cameraFading;
        /// <summary>
        /// Fades to black, moves the player and switches camera limits while the screen is black,
        /// then fades back in, with clicks locked throughout.
        /// </summary>
        IEnumerator WaitForRoomTransition(Room oldRoom, Room newRoom, Door door)
        {
            Selectable.LockClick();

            yield return StartCoroutine(cameraFading = FadeCamera(false));
            
            // The player lands on the target door's PlayerTarget stop position if it has one, else
            // on the door's own position; MapPosition then sets y to the new room's floor height.
            var dPlayerTarget = door.targetDoor.GetComponent<PlayerTarget>();
            RepositionPlayer(newRoom.MapPosition(dPlayerTarget ? dPlayerTarget.stopPosition : door.targetDoor.transform.position));
            newRoom.SetCameraConstraints();
            
            yield return StartCoroutine(cameraFading = FadeCamera(true));

            Selectable.UnlockClick();

            waitForRoomTransition = null;
        }

        /// <summary>
        /// Lerps from the image's current color rather than a fixed one, so a fade started after an
        /// interrupted fade continues from where that one stopped. fadeIn true ends clear, false
        /// ends black. Example: fadeDuration 1 and 0.25 s elapsed gives a color a quarter of the
        /// way. The loop's last step stays below 1, so the end color is set after it.
        /// </summary>
        IEnumerator FadeCamera(bool fadeIn)
        {
            float time = 0f;

            var startColor = cameraFadeImage.color;
            var endColor = fadeIn ? Color.clear : Color.black;

            while (time < fadeDuration)
            {
                cameraFadeImage.color = Color.Lerp(startColor, endColor, time / fadeDuration);
                time += Time.deltaTime;
                yield return null;
            }
            cameraFadeImage.color = endColor;
        }

        /// <summary>
        /// Only the camera follower's x jumps to the player; its y and z stay, so after the move
        /// the camera is already over the player.
        /// </summary>
        void RepositionPlayer(Vector3 newPos)
        {
            player.transform.position = newPos;
            CameraFollower camFollower = GameManager.Current.cameraFollower;
            var newCamPos = camFollower.transform.position;
            newCamPos.x = newPos.x;
            camFollower.transform.position = newCamPos;
        }

        /// <summary>
        /// Index of the first objective with that name, or -1 when none matches.
        /// </summary>
        public int FindObjectiveIndex(string name)
        {
            for (int i = 0; i < objectives.Length; i++)
            {
                if (objectives[i].name == name)
                {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// Returns the first objective with that name; Objective is a struct, so the caller gets a
        /// copy. No match throws ArgumentException.
        /// </summary>
        public Objective FindObjective(string name)
        {
            foreach(var o in objectives)
            {
                if (o.name == name)
                {
                    return o;
                }
            }
            throw new ArgumentException("There is no such Objective!");
        }

        /// <summary>
        /// Setting cloth in HomePlayer swaps the active Animator to the home outfit.
        /// </summary>
        public void PutOnHomeCloth()
        {
            player.cloth = HomePlayer.ClothType.Home;
        }

        /// <summary>
        /// Sets DropBag on whichever outfit Animator is current at the time of the call.
        /// </summary>
        public void DropSchoolBag()
        {
            player.animWalk.SetBool("DropBag", true);
        }

        /// <summary>
        /// float.MaxValue makes the hold between the fades last practically forever, so the clip
        /// stays on screen.
        /// </summary>
        public void PlayGafLoop(GafAudioVideo av)
        {
            gafDuration = float.MaxValue;
            PlayGaf(av);
        }

        public void PlayGaf(GafAudioVideo av)
        {
            StartCoroutine(WaitForFadingInGafAndOut(av));
        }
        /// <summary>
        /// Clicks stay locked throughout. Over gafFadeDuration the player sprite fades out while
        /// the clip fades in, the clip holds, then the reverse runs; at the end the clip is
        /// deactivated and the player gets back the color it had at the start. Example with the
        /// defaults: 0.3 s in, 4.4 s hold, 0.3 s out, 5 seconds in all.
        /// </summary>
        IEnumerator WaitForFadingInGafAndOut(GafAudioVideo av)
        {
            Selectable.LockClick();
            
            float t = Time.time;

            var playerRend = player.animWalk.GetComponent<SpriteRenderer>();

            var playerOriginColor = playerRend.color;

            var gafOriginColor = Color.white;
            var invisibleColor = new Color(1, 1, 1, 0);

            var gaf = av.videoClip;
            ColorGaf(gaf, Color.white);
            av.gameObject.SetActive(true);

            while(Time.time - t <= gafFadeDuration)
            {
                var blendValue = (Time.time - t) / gafFadeDuration;
                playerRend.color = Color.Lerp(playerOriginColor, invisibleColor, blendValue);
                ColorGaf(gaf, Color.Lerp(invisibleColor, gafOriginColor, blendValue));
                yield return null;
            }
            // Snaps both to their end colors, since the loop stops on elapsed time and may not
            // reach a blend of exactly 1.
            playerRend.color = invisibleColor;
            ColorGaf(gaf, Color.white);
            yield return new WaitForSeconds(gafDuration - gafFadeDuration * 2);

            t = Time.time;
            while (Time.time - t <= gafFadeDuration)
            {
                var blendValue = (Time.time - t) / gafFadeDuration;
                playerRend.color = Color.Lerp(invisibleColor, playerOriginColor, blendValue);
                ColorGaf(gaf, Color.Lerp(gafOriginColor, invisibleColor, blendValue));
                yield return null;
            }
            playerRend.color = playerOriginColor;
            ColorGaf(gaf, invisibleColor);
            av.gameObject.SetActive(false);

            Selectable.UnlockClick();
        }

        /// <summary>
        /// Sets the color on the renderer's shared material, so every renderer using that material
        /// takes the same tint.
        /// </summary>
        void ColorGaf(GAFBakedMovieClip gaf, Color color)
        {
            gaf.cachedRenderer.sharedMaterial.SetColor("_CustomColorMultiplier", color);
        }
        
        public void BrushTeeth()
        {
            StartCoroutine(WaitForBrushingTeeth());
        }
        /// <summary>
        /// Timeline with clicks locked: 1 s wait, 3 s fade to black, 2 s of black, 3 s fade in, 1 s
        /// wait, about 10 seconds in all.
        /// </summary>
        IEnumerator WaitForBrushingTeeth()
        {
            Selectable.LockClick();
            
            yield return new WaitForSeconds(1f);

            // fadeDuration is swapped to 3 only for these two fades and restored after the
            // fade-in.
            var oldFadeDuration = fadeDuration;
            fadeDuration = 3f;
            yield return StartCoroutine(FadeCamera(false));

            yield return new WaitForSeconds(2f);

            yield return StartCoroutine(FadeCamera(true));
            fadeDuration = oldFadeDuration;

            yield return new WaitForSeconds(1f);

            Selectable.UnlockClick();
        }

        /// <summary>
        /// Starts this door's arrow blinking and leaves other doors' arrows as they are.
        /// </summary>
        public void BlinkDoorArrow(Door door)
        {
            door.BlinkArrow(true);
        }

        /// <summary>
        /// Stops the arrow of every door in Door.allDoors first, so afterwards only this door's
        /// arrow blinks.
        /// </summary>
        public void BlinkDoorArrowInterruptive(Door door)
        {
            Door.allDoors.ForEach(d => d.BlinkArrow(false));
            door.BlinkArrow(true);
        }
    }
}
