/*
 * A five-star rating control built from SyvilinTextView children of an inflated layout. Init loads
 * the filled and outlined star glyphs and hooks a click handler to each star. A click sets Rating,
 * redraws the stars, and submits through the attached fragment, if there is one.
 */
using System;
using System.Collections.Generic;
using System.Text;

using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.Util;
using Android.Support.V4.App;

namespace ZalleTo.Droid
{
    public class SyvilinRatingView : LinearLayout
    {
        /// <summary>
        /// Ranges from 0 (nothing chosen yet) to NumStars.
        /// </summary>
        public int Rating { get; set; }

        public const int NumStars = 5;
        protected List<SyvilinTextView> stars;
        protected string stroke;
        protected string fill;

        public RateSolutionDialogFragment fragment;

        public SyvilinRatingView(Context context) : base(context)
        {
            Init();
        }

        public SyvilinRatingView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Init();
        }

        public SyvilinRatingView(Context context, IAttributeSet attrs, int defStyle) :base(context, attrs, defStyle)
        {
            Init();
        }

        protected void Init()
        {
            stroke = Context.GetString(Resource.String.wstar);
            fill = Context.GetString(Resource.String.bstar);
            Rating = 0;

            // The layout must hold at least NumStars SyvilinTextView children in ratings_layout,
            // or the loop below throws.
            Inflate(Context, Resource.Layout.SyvilinRatingView, this);

            stars = new List<SyvilinTextView>();
            LinearLayout starLayout = this.FindViewById<LinearLayout>(Resource.Id.ratings_layout);

            for(int i = 0; i < NumStars; ++i)
            {
                SyvilinTextView star = starLayout.GetChildAt(i) as SyvilinTextView;
                // For the first NumStars children this equals i; the value is captured per star so
                // each click handler keeps its own index.
                int starIdx = starLayout.IndexOfChild(star);
                star.Click += delegate {
                    UpdateRating(starIdx);
                };

                stars.Add(star);
            }
        }


        /// <summary>
        /// Stars up to and including the clicked one are filled. Example: clicking the third star
        /// (index 2) sets Rating to 3, fills stars 0 to 2, and outlines stars 3 and 4.
        /// </summary>
        protected void UpdateRating(int starIdx)
        {
            Rating = starIdx + 1;

            for (int i = 0; i < NumStars; ++i)
            {
                stars[i].Text = (i <= starIdx) ? fill : stroke;
            }

            // Each click submits at once when a fragment is attached; without one, only the
            // display and Rating change.
            if(fragment != null)
            {
                fragment.Submit();
            }
        }
    }
}
