/*
 * Player for the home level who wears one of two outfits, each with its own Animator, and
 * interacts with items it walks to. Setting cloth deactivates the current animWalk and makes the
 * matching outfit's Animator the active animWalk; Start applies defaultCloth after the base Start.
 * On reaching a target the base handling runs first, then a HomeItem on the target that is active
 * and enabled gets Interact.
 */
using UnityEngine;
using KidsApp.Core.Player;
using KidsApp.UI;

namespace KidsApp.Core.Home
{
    public class HomePlayer : BasePlayer
    {
        public enum ClothType { School, Home }

        [Header("Home settings:")]
        public Animator animSchoolCloth;
        public Animator animHomeCloth;

        public ClothType defaultCloth;

        ClothType _cloth;
        /// <summary>
        /// The old animator is deactivated before animWalk is replaced, so only one outfit is ever
        /// shown.
        /// </summary>
        public ClothType cloth {
            get => _cloth;
            set
            {
                _cloth = value;
                animWalk.gameObject.SetActive(false);
                animWalk = _cloth == ClothType.School ? animSchoolCloth : animHomeCloth;
                animWalk.gameObject.SetActive(true);
            }
        }

        protected override void Start()
        {
            base.Start();
            cloth = defaultCloth;
        }

        protected override void OnReachDestination()
        {
            base.OnReachDestination();
            
            var target = this.target.transform;
            if(target)
            {
                var item = target.GetComponent<HomeItem>();
                if (item && item.isActiveAndEnabled)
                {
                    OnItem(item);
                }
            }
        }

        void OnItem(HomeItem value)
        {
            value.Interact(this);
        }
    }
}
