// Stands in for the RadialProgress component's Android view (RadialProgressView, RadialProgressViewStyle):
// the ring that shows how much of a maintenance interval is left. It keeps its value within its range,
// its colours and its paints (the dashboard's renderer swaps bgBorderPaint and bgCirclePaint by name);
// the Android stand-in draws nothing.
using Android.Content;
using Android.Graphics;

namespace RadialProgress
{
    public enum RadialProgressViewStyle
    {
        Big,
        Small,
        Tiny
    }

    public class RadialProgressView : Android.Views.View
    {
        readonly float minValue;
        readonly float maxValue;
        float value;
        Paint bgBorderPaint = new Paint { Color = Color.Argb(255, 128, 128, 128), AntiAlias = true };
        Paint bgCirclePaint = new Paint { Color = Color.White, AntiAlias = true };

        public RadialProgressView(Context context, float min, float max, RadialProgressViewStyle progressType, Color? progressColor) : base(context)
        {
            minValue = min;
            maxValue = max;
            value = min;
            ProgressType = progressType;
            ProgressColor = progressColor ?? Color.Argb(255, 0, 153, 204);
            bgBorderPaint.SetStyle(Paint.Style.Stroke);
        }

        public RadialProgressViewStyle ProgressType { get; }
        public Color ProgressColor { get; set; }
        public bool LabelHidden { get; set; }

        /// <summary>The progress, kept between the view's minimum and maximum.</summary>
        public float Value
        {
            get { return value; }
            set { this.value = System.Math.Min(System.Math.Max(value, minValue), maxValue); }
        }
    }
}
