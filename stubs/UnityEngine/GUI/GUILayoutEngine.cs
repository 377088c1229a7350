// Unity engine stand-in: the layout engine behind GUILayout (groups, areas, scroll views, spaces, size options).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// A coordinate frame of the GUI: the screen, a GUI group, an area, a window or a scroll view. Its origin
    /// in screen pixels is worked out when the pass ends, because a layout scroll view is placed only then.
    /// </summary>
    internal sealed class GUIFrame
    {
        internal enum Kind { Screen, Group, Area, Window, LayoutScrollView }

        internal readonly Kind kind;
        internal readonly GUIFrame parent;
        internal readonly float offsetX;
        internal readonly float offsetY;
        internal readonly LayoutScroll anchor;

        internal GUIFrame(Kind kind, GUIFrame parent, float offsetX, float offsetY) {
            this.kind = kind;
            this.parent = parent;
            this.offsetX = offsetX;
            this.offsetY = offsetY;
        }

        internal GUIFrame(GUIFrame parent, LayoutScroll anchor) {
            kind = Kind.LayoutScrollView;
            this.parent = parent;
            this.anchor = anchor;
        }

        /// <summary>False when a screen rect (before GUI.matrix) lies wholly outside the clip of this scroll view
        /// or an outer one. Groups, areas and windows hide nothing: the text sizes here are estimates, not the
        /// real skin's, so content the real skin fitted may stick out.</summary>
        internal bool Shows(float x, float y, float w, float h) {
            // Only layout scroll views are tested, while in Unity GUI groups, areas and windows
            // clip their contents too; a scroll view that is not yet arranged is skipped, so it
            // hides nothing in this pass.
            for (GUIFrame f = this; f != null; f = f.parent) {
                if (f.kind != Kind.LayoutScrollView) continue;
                float cx, cy, cw, ch;
                if (f.anchor != null) {
                    if (!f.anchor.arranged) continue;
                    cx = f.anchor.x;
                    cy = f.anchor.y;
                    cw = f.anchor.w;
                    ch = f.anchor.h;
                } else {
                    continue;
                }
                float px = 0f, py = 0f;
                if (f.parent != null) f.parent.Origin(out px, out py);
                cx += px;
                cy += py;
                if (x >= cx + cw || x + w <= cx || y >= cy + ch || y + h <= cy) return false;
            }
            return true;
        }

        /// <summary>True when the origin is known now (no scroll view still waiting for its layout).</summary>
        internal bool Resolvable {
            get {
                for (GUIFrame f = this; f != null; f = f.parent)
                    if (f.anchor != null && !f.anchor.arranged) return false;
                return true;
            }
        }

        /// <summary>Origin in screen pixels (before GUI.matrix).</summary>
        internal void Origin(out float ox, out float oy) {
            float px = 0f, py = 0f;
            if (parent != null) parent.Origin(out px, out py);
            if (anchor != null) {
                ox = px + (anchor.arranged ? anchor.x - anchor.scrollX : 0f);
                oy = py + (anchor.arranged ? anchor.y - anchor.scrollY : 0f);
            } else {
                ox = px + offsetX;
                oy = py + offsetY;
            }
        }
    }

    /// <summary>One entry of a layout: a control, a space, a group or a scroll view.</summary>
    internal abstract class LayoutEntry
    {
        internal static readonly RectOffset NoOffset = new RectOffset();

        internal float minW, maxW, minH, maxH;
        internal float stretchW, stretchH;
        internal float x, y, w, h;
        internal RectOffset margin = NoOffset;
        internal GUILayoutOption[] options;
        internal bool inVertical = true;

        internal abstract void CalcWidth();
        internal abstract void CalcHeight();

        internal virtual void SetHorizontal(float x, float width) {
            this.x = x;
            w = width;
        }

        internal virtual void SetVertical(float y, float height) {
            this.y = y;
            h = height;
        }

        /// <summary>
        /// Only FixedWidth is read here; Unity's layout entries also honour min, max and expand
        /// options, which this stub has no kind for.
        /// </summary>
        protected void ApplyWidthOptions() {
            if (options == null) return;
            foreach (GUILayoutOption o in options) {
                if (o == null) continue;
                switch (o.kind) {
                    case GUILayoutOption.Kind.FixedWidth:
                        minW = maxW = o.value;
                        stretchW = 0f;
                        break;
                }
            }
        }

        protected void ApplyHeightOptions() {
            if (options == null) return;
            foreach (GUILayoutOption o in options) {
                if (o == null) continue;
                switch (o.kind) {
                    case GUILayoutOption.Kind.FixedHeight:
                        minH = maxH = o.value;
                        stretchH = 0f;
                        break;
                }
            }
        }

        /// <summary>Sizes along one axis: from min toward max, then the rest by stretch weight.</summary>
        internal static float[] Distribute(float[] mins, float[] maxs, float[] stretches, float available) {
            int n = mins.Length;
            var sizes = new float[n];
            float sumMin = 0f, sumMax = 0f, sumStretch = 0f;
            for (int i = 0; i < n; i++) {
                sumMin += mins[i];
                sumMax += maxs[i];
                sumStretch += stretches[i];
            }
            if (available <= sumMin || n == 0) {
                Array.Copy(mins, sizes, n);
            } else if (available <= sumMax) {
                float t = sumMax > sumMin ? (available - sumMin) / (sumMax - sumMin) : 0f;
                for (int i = 0; i < n; i++) sizes[i] = mins[i] + t * (maxs[i] - mins[i]);
            } else {
                float extra = available - sumMax;
                for (int i = 0; i < n; i++)
                    sizes[i] = maxs[i] + (sumStretch > 0f ? extra * stretches[i] / sumStretch : 0f);
            }
            return sizes;
        }
    }

    /// <summary>A control, a fixed space or a flexible space.</summary>
    internal sealed class LayoutLeaf : LayoutEntry
    {
        internal enum Kind { Control, Space, Flexible }

        internal const float FlexibleWeight = 10000f;

        internal Kind kind;
        internal GUIStyle style;
        internal GUIContent content;
        internal float space;

        internal override void CalcWidth() {
            stretchW = 0f;
            switch (kind) {
                case Kind.Space:
                    minW = maxW = inVertical ? 0f : space;
                    return;
                case Kind.Flexible:
                    minW = maxW = 0f;
                    stretchW = inVertical ? 0f : FlexibleWeight;
                    return;
            }
            float min, max;
            style.CalcMinMaxWidth(content, out min, out max);
            minW = min;
            maxW = max;
            stretchW = style.stretchWidth ? 1f : 0f;
            if (style.fixedWidth > 0f) {
                minW = maxW = style.fixedWidth;
                stretchW = 0f;
            }
            ApplyWidthOptions();
        }

        internal override void CalcHeight() {
            stretchH = 0f;
            switch (kind) {
                case Kind.Space:
                    minH = maxH = inVertical ? space : 0f;
                    return;
                case Kind.Flexible:
                    minH = maxH = 0f;
                    stretchH = inVertical ? FlexibleWeight : 0f;
                    return;
            }
            float hh = style.isHeightDependantOnWidth ? style.CalcHeight(content, w) : style.CalcSize(content).y;
            minH = maxH = hh;
            stretchH = style.stretchHeight ? 1f : 0f;
            if (style.fixedHeight > 0f) {
                minH = maxH = style.fixedHeight;
                stretchH = 0f;
            }
            ApplyHeightOptions();
        }
    }

    /// <summary>A vertical or horizontal group (BeginVertical, BeginHorizontal, an area's or window's root, a scroll view's content).</summary>
    internal sealed class LayoutGroup : LayoutEntry
    {
        internal readonly bool vertical;
        internal readonly List<LayoutEntry> children = new List<LayoutEntry>();
        internal RectOffset padding = NoOffset;
        /// <summary>Set for the content group of a layout scroll view.</summary>
        internal LayoutScroll ownerScroll;
        /// <summary>True for the root group of an area, window or the screen.</summary>
        internal bool isRoot;

        internal LayoutGroup(bool vertical) {
            this.vertical = vertical;
        }

        internal void Add(LayoutEntry e) {
            e.inVertical = vertical;
            children.Add(e);
        }

        private float Gap(int i, bool alongWidth) {
            LayoutEntry c = children[i];
            if (i == 0) return alongWidth ? c.margin.left : c.margin.top;
            LayoutEntry p = children[i - 1];
            return alongWidth ? Math.Max(p.margin.right, c.margin.left) : Math.Max(p.margin.bottom, c.margin.top);
        }

        private float TrailingGap(bool alongWidth) {
            if (children.Count == 0) return 0f;
            LayoutEntry c = children[children.Count - 1];
            return alongWidth ? c.margin.right : c.margin.bottom;
        }

        internal override void CalcWidth() {
            foreach (LayoutEntry c in children) c.CalcWidth();
            float min = 0f, max = 0f;
            if (vertical) {
                foreach (LayoutEntry c in children) {
                    min = Math.Max(min, c.minW + c.margin.horizontal);
                    max = Math.Max(max, c.maxW + c.margin.horizontal);
                }
            } else {
                for (int i = 0; i < children.Count; i++) {
                    float gap = Gap(i, true);
                    min += gap + children[i].minW;
                    max += gap + children[i].maxW;
                }
                min += TrailingGap(true);
                max += TrailingGap(true);
            }
            minW = min + padding.horizontal;
            maxW = Math.Max(minW, max + padding.horizontal);
            // Groups fill the width they are given, so FlexibleSpace can push controls to the right.
            stretchW = 1f;
            ApplyWidthOptions();
        }

        internal override void SetHorizontal(float x, float width) {
            base.SetHorizontal(x, width);
            float innerX = x + padding.left;
            float innerW = width - padding.horizontal;
            if (vertical) {
                foreach (LayoutEntry c in children) {
                    float avail = innerW - c.margin.horizontal;
                    float cw = c.stretchW > 0f ? Math.Max(avail, c.minW) : Clamp(avail, c.minW, c.maxW);
                    c.SetHorizontal(innerX + c.margin.left, cw);
                }
            } else {
                int n = children.Count;
                var mins = new float[n];
                var maxs = new float[n];
                var st = new float[n];
                float gaps = TrailingGap(true);
                for (int i = 0; i < n; i++) {
                    gaps += Gap(i, true);
                    mins[i] = children[i].minW;
                    maxs[i] = children[i].maxW;
                    st[i] = children[i].stretchW;
                }
                float[] sizes = Distribute(mins, maxs, st, innerW - gaps);
                float cx = innerX;
                for (int i = 0; i < n; i++) {
                    cx += Gap(i, true);
                    children[i].SetHorizontal(cx, sizes[i]);
                    cx += sizes[i];
                }
            }
        }

        internal override void CalcHeight() {
            foreach (LayoutEntry c in children) c.CalcHeight();
            float min = 0f, max = 0f;
            bool anyStretch = false;
            if (!vertical) {
                foreach (LayoutEntry c in children) {
                    min = Math.Max(min, c.minH + c.margin.vertical);
                    max = Math.Max(max, c.maxH + c.margin.vertical);
                    if (c.stretchH > 0f) anyStretch = true;
                }
            } else {
                for (int i = 0; i < children.Count; i++) {
                    float gap = Gap(i, false);
                    min += gap + children[i].minH;
                    max += gap + children[i].maxH;
                    if (children[i].stretchH > 0f) anyStretch = true;
                }
                min += TrailingGap(false);
                max += TrailingGap(false);
            }
            minH = min + padding.vertical;
            maxH = Math.Max(minH, max + padding.vertical);
            stretchH = anyStretch ? 1f : 0f;
            ApplyHeightOptions();
        }

        internal override void SetVertical(float y, float height) {
            base.SetVertical(y, height);
            float innerY = y + padding.top;
            float innerH = height - padding.vertical;
            if (!vertical) {
                foreach (LayoutEntry c in children) {
                    float avail = innerH - c.margin.vertical;
                    float ch = c.stretchH > 0f ? Math.Max(avail, c.minH) : Clamp(avail, c.minH, c.maxH);
                    c.SetVertical(innerY + c.margin.top, ch);
                }
            } else {
                int n = children.Count;
                var mins = new float[n];
                var maxs = new float[n];
                var st = new float[n];
                float gaps = TrailingGap(false);
                for (int i = 0; i < n; i++) {
                    gaps += Gap(i, false);
                    mins[i] = children[i].minH;
                    maxs[i] = children[i].maxH;
                    st[i] = children[i].stretchH;
                }
                float[] sizes = Distribute(mins, maxs, st, innerH - gaps);
                float cy = innerY;
                for (int i = 0; i < n; i++) {
                    cy += Gap(i, false);
                    children[i].SetVertical(cy, sizes[i]);
                    cy += sizes[i];
                }
            }
        }

        private static float Clamp(float v, float min, float max) {
            if (v > max) v = max;
            if (v < min) v = min;
            return v;
        }
    }

    /// <summary>A layout scroll view: a viewport in its parent group and a content group that starts at its own origin.</summary>
    internal sealed class LayoutScroll : LayoutEntry
    {
        internal readonly LayoutGroup content = new LayoutGroup(true);
        /// <summary>The scroll position asked for (clamped when arranged).</summary>
        internal float scrollX, scrollY;
        internal float maxScrollX, maxScrollY;
        internal bool arranged;
        internal int ordinal;

        internal LayoutScroll() {
            content.ownerScroll = this;
            content.inVertical = true;
        }

        internal override void CalcWidth() {
            content.CalcWidth();
            minW = content.minW;
            maxW = content.maxW;
            stretchW = 1f;
            ApplyWidthOptions();
        }

        internal override void SetHorizontal(float x, float width) {
            base.SetHorizontal(x, width);
            // No room is taken from the viewport for a scrollbar when the content overflows, while
            // Unity narrows the view by the bar's size in that case, so rects here keep the full
            // given width.
            float cw = Math.Max(width, content.minW);
            maxScrollX = Math.Max(0f, cw - width);
            scrollX = Math.Max(0f, Math.Min(scrollX, maxScrollX));
            content.SetHorizontal(0f, cw);
        }

        internal override void CalcHeight() {
            content.CalcHeight();
            minH = Math.Min(content.minH, 32f);
            maxH = content.maxH;
            stretchH = 1f;
            ApplyHeightOptions();
        }

        internal override void SetVertical(float y, float height) {
            base.SetVertical(y, height);
            // The view's height is also left whole on overflow, where Unity would take room for a
            // horizontal scrollbar.
            float ch = Math.Max(height, content.maxH);
            maxScrollY = Math.Max(0f, ch - height);
            scrollY = Math.Max(0f, Math.Min(scrollY, maxScrollY));
            content.SetVertical(0f, ch);
            arranged = true;
        }
    }

    /// <summary>The layout of one area, window, or a behaviour's screen: a root group and the groups open in it.</summary>
    internal sealed class LayoutRoot
    {
        internal enum Kind { Screen, Area, Window }

        internal readonly Kind kind;
        internal readonly GUIFrame frame;
        internal readonly LayoutGroup group = new LayoutGroup(true);
        internal readonly List<LayoutGroup> open = new List<LayoutGroup>();
        internal Rect rect;
        internal int framesBefore;
        internal bool arranged;

        internal LayoutRoot(Kind kind, GUIFrame frame, Rect rect, RectOffset padding) {
            this.kind = kind;
            this.frame = frame;
            this.rect = rect;
            group.isRoot = true;
            group.padding = padding ?? LayoutEntry.NoOffset;
            open.Add(group);
        }

        internal LayoutGroup Top { get { return open[open.Count - 1]; } }

        /// <summary>Lays out in the root's rect.</summary>
        internal void Arrange() {
            Arrange(rect.width, rect.height);
        }

        internal void Arrange(float width, float height) {
            group.CalcWidth();
            group.SetHorizontal(rect.x, width);
            group.CalcHeight();
            group.SetVertical(rect.y, height);
            arranged = true;
        }

        /// <summary>The size the content wants (GUILayout.Window grows to it): at least the given size.</summary>
        internal Vector2 ArrangeToFit(float width, float height, GUILayoutOption[] options) {
            group.CalcWidth();
            float wantW = width > 0f ? Math.Max(width, group.minW) : group.maxW;
            float wantH;
            Fix(options, true, ref wantW);
            group.SetHorizontal(rect.x, wantW);
            group.CalcHeight();
            wantH = height > 0f ? Math.Max(height, group.minH) : group.maxH;
            Fix(options, false, ref wantH);
            group.SetVertical(rect.y, wantH);
            arranged = true;
            return new Vector2(wantW, wantH);
        }

        private static void Fix(GUILayoutOption[] options, bool width, ref float size) {
            if (options == null) return;
            foreach (GUILayoutOption o in options) {
                if (o == null) continue;
                switch (o.kind) {
                    case GUILayoutOption.Kind.FixedWidth: if (width) size = o.value; break;
                    case GUILayoutOption.Kind.FixedHeight: if (!width) size = o.value; break;
                }
            }
        }
    }
}
