/*
 * Shows the items of ItemsSource as boxes placed along the outline of ELL, one PathListBox per
 * item, each holding a FileControl. Boxes sit at LayoutPath.Start values of 0.75 + i *
 * MinAnglePercent, and at most MaxItemCount are shown at once; the rest wait in the source. Move
 * or a double-click sends the front box to Start 0.35 and into Completes, slides the others one
 * slot forward and brings in the next source item. Currents, Completes and addedCount are shared
 * by all these steps and are rebuilt by SetDisplay whenever ItemsSource is assigned. The
 * FileTransType and CompleteType properties start storyboards from Resources, and MutilComplete
 * ends by calling CompleteAction.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using Client.Controls.AnimationHelper;
using Client.Modules.LoginV2.Enums;
using Microsoft.Expression.Controls;
using Orientation = Microsoft.Expression.Controls.Orientation;

namespace Client.Modules.LoginV2.Views
{
    public partial class CircleControl
    {
        /// <summary>
        /// Set by SetDisplay to (int)(0.5 / MinAnglePercent). With 0.07 that is (int)7.14 = 7, and
        /// it stays 0 until SetDisplay runs.
        /// </summary>
        private int MaxItemCount;
        /// <summary>
        /// Counts the boxes moved on since the last Reset. AdjustOtherElements adds it to
        /// Currents.Count to find the source index of the next item to bring in.
        /// </summary>
        private int addedCount;

        /// <summary>
        /// Only a change of value runs the callback, so this must go back to false before another
        /// true can trigger another Move.
        /// </summary>
        public bool IsCompleteInMutil
        {
            get => (bool) GetValue(IsCompleteInMutilProperty);
            set => SetValue(IsCompleteInMutilProperty, value);
        }

        /// <summary>
        /// Each new value starts the matching storyboards. Only Mutil sets Visibility back to
        /// Visible, so after None the two Single cases leave the control collapsed.
        /// </summary>
        public FileTransType FileTransType
        {
            get => (FileTransType) GetValue(FileTransTypeProperty);
            set => SetValue(FileTransTypeProperty, value);
        }

        /// <summary>
        /// Because the callback runs only on a change, setting the same completion type twice in a
        /// row acts once. Setting None in between lets it act again.
        /// </summary>
        public TranslateCompleteType CompleteType
        {
            get => (TranslateCompleteType) GetValue(CompleteTypeProperty);
            set => SetValue(CompleteTypeProperty, value);
        }

        public bool IsAllCompleted
        {
            get => (bool) GetValue(IsAllCompletedProperty);
            set => SetValue(IsAllCompletedProperty, value);
        }


        public static readonly DependencyProperty IsCompleteInMutilProperty =
            DependencyProperty.Register("IsCompleteInMutil", typeof(bool), typeof(CircleControl),
                new PropertyMetadata(false, (s, e) =>
                {
                    // Only a true new value moves the front box. False does nothing.
                    if (s is CircleControl CC)
                        if (e.NewValue is bool IsComplete)
                            if (IsComplete)
                                CC.Move();
                }));


        public static readonly DependencyProperty FileTransTypeProperty =
            DependencyProperty.Register("FileTransType", typeof(FileTransType), typeof(CircleControl),
                new PropertyMetadata(FileTransType.None, (S, E) =>
                {
                    if (S is CircleControl CC)
                        if (E.NewValue is FileTransType FileTransType)
                            switch (FileTransType)
                            {
                                case FileTransType.None:
                                    CC.Visibility = Visibility.Collapsed;
                                    break;
                                case FileTransType.SingleNoSplit:
                                    (CC.Resources["HideFloder"] as Storyboard).Begin();
                                    (CC.Resources["HideFiles"] as Storyboard).Begin();
                                    break;
                                case FileTransType.SingleWithSplit:
                                    (CC.Resources["ShowFiles"] as Storyboard).Begin();
                                    break;
                                case FileTransType.Mutil:
                                    if (CC.Visibility != Visibility.Visible) CC.Visibility = Visibility.Visible;
                                    (CC.Resources["ShowFloder"] as Storyboard).Begin();
                                    (CC.Resources["ShowFiles"] as Storyboard).Begin();
                                    break;
                            }
                }));


        public static readonly DependencyProperty CompleteTypeProperty =
            DependencyProperty.Register("CompleteType", typeof(TranslateCompleteType), typeof(CircleControl),
                new PropertyMetadata(TranslateCompleteType.None, (S, E) =>
                {
                    if (S is CircleControl CC)
                    {
                        // sb is captured by Sb_Completed so the handler can detach itself from the
                        // same storyboard it was attached to.
                        Storyboard sb = null;

                        // Detaches itself, so it runs once per attachment, then slides the front
                        // box in Currents by (0, 60) with no completion action. Currents must hold
                        // a box when ShowFiles finishes, since First() throws
                        // InvalidOperationException on an empty list.
                        void Sb_Completed(object sender, EventArgs e)
                        {
                            sb.Completed -= Sb_Completed;
                            CC.FinishedSingle(CC.Currents.First().Items[0] as FrameworkElement,
                                new Vector(0d, 60d), null);
                        }

                        if (E.NewValue is TranslateCompleteType TranslateCompleteType)
                            switch (TranslateCompleteType)
                            {
                                // None starts nothing. Switching to it only re-arms the property
                                // for the next completion value.
                                case TranslateCompleteType.None:
                                    break;
                                case TranslateCompleteType.NormalComplete:
                                {
                                    sb = CC.Resources["ShowFiles"] as Storyboard;
                                    sb.Completed -= Sb_Completed;
                                    sb.Completed += Sb_Completed;
                                    sb.Begin();
                                    break;
                                }
                                case TranslateCompleteType.SingleSpitComplete:
                                {
                                    sb = CC.Resources["ShowFiles"] as Storyboard;
                                    sb.Completed += Sb_Completed;
                                    sb.Begin();
                                }
                                    break;
                                case TranslateCompleteType.MutilComplete:
                                    // Moves gr and ELL together and hands CompleteAction to ELL's
                                    // animation.
                                    CC.FinishedMutil();
                                    break;
                            }
                    }
                }));

        /// <summary>
        /// Reset sets this to false when a new source is displayed or the source is reset.
        /// </summary>
        public static readonly DependencyProperty IsAllCompletedProperty =
            DependencyProperty.Register("IsAllCompleted", typeof(bool), typeof(CircleControl),
                new PropertyMetadata(true));

        /// <summary>
        /// Called by FinishedMutil after ELL's slide ends. The control collapses right after it
        /// runs.
        /// </summary>
        public static readonly DependencyProperty CompleteActionProperty =
            DependencyProperty.Register("CompleteAction", typeof(Action), typeof(CircleControl),
                new PropertyMetadata(null));

        public Action CompleteAction
        {
            get => (Action) GetValue(CompleteActionProperty);
            set => SetValue(CompleteActionProperty, value);
        }


        /// <summary>
        /// Animates X and Y of the child at index 3 of el's RenderTransform TransformGroup over 0.5
        /// s, with offset as the key values. For the path to resolve, el needs a TransformGroup
        /// with a TranslateTransform at that index.
        /// </summary>
        private void FinishedSingle(FrameworkElement el, Vector offset, Action Complete)
        {
            var storyboard = new Storyboard();

            var DoubleAnimationUsingKeyFrames = AnimationHelper.BuildDoubleAni();
            DoubleAnimationUsingKeyFrames.KeyFrames.Add(
                AnimationHelper.BuildEasingDoubleKeyFrame(0.5, offset.X));
            Storyboard.SetTarget(el, DoubleAnimationUsingKeyFrames);
            Storyboard.SetTargetProperty(DoubleAnimationUsingKeyFrames,
                new PropertyPath(
                    "(UIElement.RenderTransform).(TransformGroup.Children)[3].(TranslateTransform.X)"));
            storyboard.Children.Add(DoubleAnimationUsingKeyFrames);


            var DoubleAnimationUsingKeyFramesY = AnimationHelper.BuildDoubleAni();
            DoubleAnimationUsingKeyFramesY.KeyFrames.Add(
                AnimationHelper.BuildEasingDoubleKeyFrame(0.5, offset.Y));
            Storyboard.SetTarget(el, DoubleAnimationUsingKeyFramesY);
            Storyboard.SetTargetProperty(DoubleAnimationUsingKeyFramesY,
                new PropertyPath(
                    "(UIElement.RenderTransform).(TransformGroup.Children)[3].(TranslateTransform.Y)"));
            storyboard.Children.Add(DoubleAnimationUsingKeyFramesY);


            storyboard.Completed -= Storyboard_Completed;
            storyboard.Completed += Storyboard_Completed;


            // The animations carry el as their target, so Begin(el) moves el itself.
            storyboard.Begin(el);


            // Storyboard Completed
            void Storyboard_Completed(object sender, EventArgs e)
            {
                // Only a non-null Complete runs and then collapses the control. The CompleteType
                // handler passes null, so it never collapses anything.
                if (Complete != null)
                {
                    Complete();
                    Visibility = Visibility.Collapsed;
                }
            }
        }

        /// <summary>
        /// Both elements get the same offset (32, -45) and start together. Only ELL's call carries
        /// CompleteAction, so that action fires once, not twice.
        /// </summary>
        private void FinishedMutil()
        {
            var offset = new Vector(32d, -45d);

            FinishedSingle(gr, offset, null);
            FinishedSingle(ELL, offset, CompleteAction);
        }

        /// <summary>
        /// A zero vector moves gr and ELL back to an untranslated position. Reset calls this so
        /// each new source starts there.
        /// </summary>
        private void StartMutil()
        {
            var offset = new Vector();

            FinishedSingle(gr, offset, null);
            FinishedSingle(ELL, offset, null);
        }


        /// <summary>
        /// Boxes still on the path, in display order. Index 0 is the front box that Move sends off,
        /// and each index gives both the Start slot (0.75 + i * 0.07) and the Z-order.
        /// </summary>
        private readonly List<PathListBox> Currents = new List<PathListBox>();
        /// <summary>
        /// Boxes already sent off, in the order sent. Its count feeds CompleteCount, and its order
        /// sets their Z-index.
        /// </summary>
        private readonly List<PathListBox> Completes = new List<PathListBox>();

        /// <summary>
        /// The Start gap between neighbouring boxes, and the basis of MaxItemCount.
        /// </summary>
        private double MinAnglePercent = 0.07;


        // 创建一个构造函数
        public CircleControl()
        {
            InitializeComponent();
            // The Loaded handler is empty. The display is built when ItemsSource is set, not on
            // load.
            Loaded += CircleControl_Loaded;
        }

        public void Move()
        {
            // Once the last box has moved on, Currents is empty and there is nothing to move.
            if (!Currents.Any()) return;
            // RunToLeftBottom must run before AdjustOtherElements, which removes Currents.First().
            // Both steps have to act on the same front box.
            RunToLeftBottom(Currents.First());
            AdjustOtherElements();
        }


        private void CircleControl_Loaded(object sender, RoutedEventArgs e)
        {
        }


        private void SetDisplay()
        {
            // A null source leaves the current display and counts untouched. An empty one is
            // shown empty and still subscribed, so items added later appear.
            if (ItemsSource == null) return;

            // Counts every source item, including those beyond the shown cap.
            TotalCount = ItemsSource.Count();

            Reset();

            // Reflection is used because ItemsSource is typed only as IEnumerable<object>. The
            // runtime type must expose a CollectionChanged event, or GetEvent returns null and the
            // call throws. Removing before adding keeps a single subscription when SetDisplay runs
            // again on the same source, because CreateDelegate with the same target and method
            // gives equal delegates.
            ItemsSource.GetType().GetEvent("CollectionChanged")
                .RemoveEventHandler(ItemsSource,
                    Delegate.CreateDelegate(typeof(NotifyCollectionChangedEventHandler), this,
                        nameof(Source_CollectionChanged)));

            ItemsSource.GetType().GetEvent("CollectionChanged")
                .AddEventHandler(ItemsSource,
                    Delegate.CreateDelegate(typeof(NotifyCollectionChangedEventHandler), this,
                        nameof(Source_CollectionChanged)));


            // Only PathListBox children are removed, and other children of root stay. ToList
            // copies them first so root.Children is not changed while it is being enumerated.
            root.Children.Cast<FrameworkElement>().Where(K => K is PathListBox).ToList().ForEach(X =>
                root.Children.Remove(X));

            var ItemCount = ItemsSource.Count();


            // With MinAnglePercent 0.07 this is 7.
            MaxItemCount = (int) (0.5 / MinAnglePercent);


            IEnumerable<object> Source = ItemsSource;

            // With 10 items, 0.5 / 10 = 0.05 < 0.07, so only the first 7 are shown. With 7 items,
            // 0.0714 is not below 0.07, so all are shown. With 0 items the division gives infinity
            // and the list is empty anyway.
            if (0.5 / ItemCount < MinAnglePercent)
                Source = ItemsSource.Take(MaxItemCount);

            // IndexOf returns the first equal item, so duplicate source items share one index and
            // land on the same Start slot.
            Source.ToList().ForEach(x => SetDisplayItem(x, ItemsSource.ToList().IndexOf(x), ModifyType.Reset));
        }

        /// <summary>
        /// Clears the bookkeeping but not the boxes in root. SetDisplay and the Reset branch of
        /// Source_CollectionChanged remove those themselves.
        /// </summary>
        private void Reset()
        {
            // 重置所有值
            StartMutil();
            addedCount = 0;
            Currents.Clear();
            Completes.Clear();
            CompleteCount = 0;
            IsAllCompleted = false;
        }

        /// <summary>
        /// Only the first entry of NewItems or OldItems is handled, so a change that carries
        /// several items acts on one of them. Every branch ends by re-slotting the remaining boxes.
        /// </summary>
        private void Source_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            TotalCount = ItemsSource.Count();
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    // At the cap the new item gets no box now. AdjustOtherElements picks it up
                    // later by source index. Below the cap the new box goes to the end of the line
                    // whatever e.NewStartingIndex is.
                    if (Currents.Count == MaxItemCount) return;
                    SetDisplayItem(e.NewItems[0], Currents.Count, ModifyType.Add);
                    break;
                case NotifyCollectionChangedAction.Remove:
                    // The item's runtime type must have a writable IsToDel member, or the dynamic
                    // call throws at run time.
                    dynamic removedItem = e.OldItems[0];
                    removedItem.IsToDel = true;
                    // The box is found by the item it shows, because source and Currents indices part
                    // once front boxes have moved on. A queued item has no box yet.
                    var removedBox = Currents.FirstOrDefault(x => (x.Items[0] as FrameworkElement).DataContext == e.OldItems[0]);
                    if (removedBox != null)
                    {
                        Currents.Remove(removedBox);
                        root.Children.Remove(removedBox);
                    }
                    break;
                case NotifyCollectionChangedAction.Move:
                    // The source indices are used directly as positions in Currents, so both must
                    // be below Currents.Count for RemoveAt and Insert to succeed.
                    var pathListBox = Currents[e.OldStartingIndex];
                    Currents.RemoveAt(e.OldStartingIndex);
                    Currents.Insert(e.NewStartingIndex, pathListBox);
                    break;
                case NotifyCollectionChangedAction.Reset:
                    // root holds only the boxes. Reset also clears Completes and addedCount.
                    Reset();
                    root.Children.Clear();
                    break;
            }

            // Moves every remaining box to 0.75 + i * 0.07 and restores Z-order, which closes gaps
            // left by a removal or a reorder.
            RefrenshCurrents();
        }

        /// <summary>
        /// Builds one box for datacontext, attaches it to ELL's outline and queues its entry
        /// animation for when it loads. It then appends the box to root and Currents and refreshes
        /// front orientation and Z-order for every box.
        /// </summary>
        private void SetDisplayItem(object datacontext, int index, ModifyType ModifyType)
        {
            // new PathListBox
            var PathListBox = new PathListBox();
            PathListBox.PreviewMouseDoubleClick += PathListBox_PreviewMouseDoubleClick;

            // Init PathListBox
            var start = 0.75 + index * MinAnglePercent;

            // Indices past the cap are clamped to the last slot. Index 2 gives 0.75 + 0.14 = 0.89,
            // and with a cap of 7, index 9 gives 0.75 + 6 * 0.07 = 1.17.
            if (index > MaxItemCount - 1) start = 0.75 + (MaxItemCount - 1) * MinAnglePercent;

            PathListBox.LayoutPaths.Add(new LayoutPath
            {
                SourceElement = ELL,
                Orientation = Orientation.OrientToPath
            });
            // ModifyType picks where the box starts and how long it takes. None starts at 0.75
            // over 0.5 s, Add starts one slot back over 0.2 s, and Show starts at 1.35 over 0.3 s.
            // Reset adds no start frame and moves to its slot over 0.5 s.
            PathListBox.Loaded += (sender, e) =>
            {
                var Storyboard = new Storyboard();
                var time = 0.5;

                if (ModifyType == ModifyType.None)
                    AddStartFrame(PathListBox, 0, 0.75, Storyboard);

                if (ModifyType == ModifyType.Add)
                {
                    AddStartFrame(PathListBox, 0, start - MinAnglePercent, Storyboard);
                    time = 0.2;
                }

                if (ModifyType == ModifyType.Show)
                {
                    AddStartFrame(PathListBox, 0, 1.35, Storyboard);
                    time = 0.3;
                }

                AddStartFrame(PathListBox, time, start, Storyboard);

                Storyboard.Begin(PathListBox);
            };

            // Each box holds exactly one FileControl. Removal and FinishedSingle reach it, and
            // through it the item, via Items[0].
            PathListBox.Items.Add(new FileControl
            {
                DataContext = datacontext
            });

            root.Children.Add(PathListBox);
            // 添加到列表
            Currents.Add(PathListBox);

            // Only the front box stops following the path's direction. Z-index Count - i puts it
            // on top, so with 3 boxes the values are 3, 2, 1.
            Currents.ForEach(x =>
            {
                if (Currents.IndexOf(x) == 0)
                    x.LayoutPaths.First().Orientation = Orientation.None;

                Panel.SetZIndex(x, Currents.Count - Currents.IndexOf(x));
            });


            return;
        }

        /// <summary>
        /// Appends one keyframe animation on the box's first layout path Start, built from time and
        /// value, to the given storyboard. The caller begins it.
        /// </summary>
        private void AddStartFrame(PathListBox PathListBox, double time, double value, Storyboard Storyboard)
        {
            var DoubleAnimationUsingKeyFrames = AnimationHelper.BuildDoubleAni();
            DoubleAnimationUsingKeyFrames.KeyFrames.Add(
                AnimationHelper.BuildEasingDoubleKeyFrame(time, value));
            Storyboard.SetTarget(PathListBox, DoubleAnimationUsingKeyFrames);
            Storyboard.SetTargetProperty(DoubleAnimationUsingKeyFrames,
                new PropertyPath("(ec:PathListBox.LayoutPaths)[0].(ec:LayoutPath.Start)"));


            Storyboard.Children.Add(DoubleAnimationUsingKeyFrames);
        }

        #region 处理第一个元素

        /// <summary>
        /// Any box raises this, but the front box of Currents is always the one sent off, not the
        /// box that was clicked.
        /// </summary>
        private void PathListBox_PreviewMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            var pathListBox = sender as PathListBox;
            if (pathListBox != null && Currents.Any())
            {
                RunToLeftBottom(Currents.First());

                AdjustOtherElements();
            }
        }

        #endregion


        /// <summary>
        ///     快速完成，将当前项变为Done类型
        /// </summary>
        private void RunToLeftBottom(PathListBox pathListBox)
        {
            // At time 0 the box stops orienting to the path, and over 0.5 s its Start moves to
            // 0.35.
            var storyboard = new Storyboard();
            var ObjectAnimationUsingKeyFrames = AnimationHelper.BuildObjectAni();
            ObjectAnimationUsingKeyFrames.KeyFrames.Add(AnimationHelper.BuildDiscreteObjectKeyFrame(
                0, Orientation.None));
            var DoubleAnimationUsingKeyFrames = AnimationHelper.BuildDoubleAni();
            DoubleAnimationUsingKeyFrames.KeyFrames.Add(
                AnimationHelper.BuildEasingDoubleKeyFrame(0.5, 0.35));
            Storyboard.SetTarget(pathListBox, ObjectAnimationUsingKeyFrames);
            Storyboard.SetTargetProperty(ObjectAnimationUsingKeyFrames,
                new PropertyPath("(ec:PathListBox.LayoutPaths)[0].(ec:LayoutPath.Orientation)"));
            Storyboard.SetTarget(pathListBox, DoubleAnimationUsingKeyFrames);
            Storyboard.SetTargetProperty(DoubleAnimationUsingKeyFrames,
                new PropertyPath("(ec:PathListBox.LayoutPaths)[0].(ec:LayoutPath.Start)"));
            storyboard.Children.Add(ObjectAnimationUsingKeyFrames);
            storyboard.Children.Add(DoubleAnimationUsingKeyFrames);


            storyboard.Completed -= Storyboard_Completed;
            storyboard.Completed += Storyboard_Completed;

            // Completes and CompleteCount are updated before the animation starts, so the count
            // rises at once. Z-index by order in Completes puts later completions above earlier
            // ones, as 0, 1, 2.
            Completes.Add(pathListBox);
            CompleteCount = Completes.Count;
            Completes.ForEach(x => Panel.SetZIndex(x, Completes.IndexOf(x)));
            storyboard.Begin(pathListBox);

            // When this box arrives, earlier completed boxes are taken out of root, so only the
            // newest completed box stays visible. They remain in Completes.
            void Storyboard_Completed(object sender, EventArgs e)
            {
                var TobeDelete = root.Children.Cast<FrameworkElement>()
                    .Where(x => x is PathListBox && x != pathListBox && Completes.Contains(x)).ToList();
                TobeDelete.ForEach(x => root.Children.Remove(x));
            }
        }

        /// <summary>
        /// Moves each box after the first one slot forward, drops the front box from Currents and
        /// brings in the next source item if any.
        /// </summary>
        private void AdjustOtherElements()
        {
            // This is every box but the first. It is lazy, but each ToList below runs before
            // Currents.Remove, so it still sees the old front box.
            var elements = Currents.Skip(1).Take(Currents.Count - 1);

            // The front box leaves Currents even when it is the last one, so it is never
            // completed twice.
            if (Currents.Any())
            {
                elements.ToList().ForEach(el =>
                {
                    // For boxes A, B, C, B goes to 0.75 and C to 0.82, one slot forward each.
                    var start = 0.75 + elements.ToList().IndexOf(el) * MinAnglePercent;

                    var storyboard = new Storyboard();
                    var DoubleAnimationUsingKeyFrames = AnimationHelper.BuildDoubleAni();
                    DoubleAnimationUsingKeyFrames.KeyFrames.Add(
                        AnimationHelper.BuildEasingDoubleKeyFrame(0.5, start));

                    Storyboard.SetTarget(el, DoubleAnimationUsingKeyFrames);
                    Storyboard.SetTargetProperty(DoubleAnimationUsingKeyFrames,
                        new PropertyPath("(ec:PathListBox.LayoutPaths)[0].(ec:LayoutPath.Start)"));
                    storyboard.Children.Add(DoubleAnimationUsingKeyFrames);
                    storyboard.Begin(el);
                });
                // 移除第一个
                Currents.Remove(Currents.First());

                {
                    // 向后增加一个
                    addedCount++;
                    // With 10 items and 7 shown, the first move leaves 6 in Currents and
                    // addedCount 1, so Skip(7) yields item 7. The next move gives Skip(8). With
                    // only 3 items, Skip(3) yields nothing.
                    var items = ItemsSource.Skip(Currents.Count + addedCount).Take(1);
                    if (items.Any())
                    {
                        var first = items.First();

                        // The source index is clamped by SetDisplayItem, so item 7 enters at the
                        // last slot, 1.17, sliding in from 1.35.
                        SetDisplayItem(first, ItemsSource.ToList().IndexOf(first), ModifyType.Show);
                    }
                }
            }
        }

        private void RefrenshCurrents()
        {
            // Iterates a copy of Currents and gives each box its own storyboard.
            Currents.ToList().ForEach(el =>
            {
                Panel.SetZIndex(el, Currents.Count - Currents.IndexOf(el));
                var start = 0.75 + Currents.IndexOf(el) * MinAnglePercent;

                var storyboard = new Storyboard();

                var DoubleAnimationUsingKeyFrames = AnimationHelper.BuildDoubleAni();
                DoubleAnimationUsingKeyFrames.KeyFrames.Add(
                    AnimationHelper.BuildEasingDoubleKeyFrame(0.5, start));

                Storyboard.SetTarget(el, DoubleAnimationUsingKeyFrames);
                Storyboard.SetTargetProperty(DoubleAnimationUsingKeyFrames,
                    new PropertyPath("(ec:PathListBox.LayoutPaths)[0].(ec:LayoutPath.Start)"));

                storyboard.Children.Add(DoubleAnimationUsingKeyFrames);

                storyboard.Begin(el);
            });
        }

        #region DependencyPropertys

        public static readonly DependencyProperty RadiusProperty =
            DependencyProperty.Register("Radius", typeof(double), typeof(CircleControl), new PropertyMetadata(0d));

        public double Radius
        {
            get => (double) GetValue(RadiusProperty);
            set => SetValue(RadiusProperty, value);
        }

        public static readonly DependencyProperty ItemsSourceProperty =
            DependencyProperty.Register("ItemsSource", typeof(IEnumerable<object>), typeof(CircleControl),
                new PropertyMetadata(null, (s, e) =>
                {
                    // The old source is let go, so only the current one moves the boxes.
                    if (s is CircleControl control && e.OldValue is INotifyCollectionChanged oldSource)
                        oldSource.CollectionChanged -= control.Source_CollectionChanged;
                    // A null new value skips SetDisplay, so the existing boxes stay.
                    if (s is CircleControl ct && e.NewValue != null)
                        if (e.NewValue is IEnumerable<object> ItemsSource)
                            ct.SetDisplay();
                }));

        public IEnumerable<object> ItemsSource
        {
            get => (IEnumerable<object>) GetValue(ItemsSourceProperty);
            set => SetValue(ItemsSourceProperty, value);
        }

        public static readonly DependencyProperty CompleteCountProperty =
            DependencyProperty.Register("CompleteCount", typeof(int), typeof(CircleControl), new PropertyMetadata(0));

        /// <summary>
        /// Mirrors Completes.Count and drops to 0 on Reset.
        /// </summary>
        public int CompleteCount
        {
            get => (int) GetValue(CompleteCountProperty);
            set => SetValue(CompleteCountProperty, value);
        }

        public static readonly DependencyProperty TotalCountProperty =
            DependencyProperty.Register("TotalCount", typeof(int), typeof(CircleControl), new PropertyMetadata(0));

        /// <summary>
        /// The full source count, refreshed by SetDisplay and by every collection change.
        /// </summary>
        public int TotalCount
        {
            get => (int) GetValue(TotalCountProperty);
            set => SetValue(TotalCountProperty, value);
        }

        #endregion

        #region 旋转和隐藏动画

        private void ToggleButton_Checked(object sender, RoutedEventArgs e)
        {
            (Resources["RunCircle"] as Storyboard).Begin(this, true);
        }

        private void ToggleButton_Unchecked(object sender, RoutedEventArgs e)
        {
            (Resources["RunCircle"] as Storyboard).Stop(this);
            (Resources["StopCircle"] as Storyboard).Begin();
        }

        /// <summary>
        /// Same as checking the toggle, for use from code.
        /// </summary>
        public void ShowTrans()
        {
            (Resources["RunCircle"] as Storyboard).Begin(this, true);
        }

        /// <summary>
        /// Same as unchecking the toggle: stops RunCircle, then plays StopCircle.
        /// </summary>
        public void HideTrans()
        {
            (Resources["RunCircle"] as Storyboard).Stop(this);
            (Resources["StopCircle"] as Storyboard).Begin();
        }

        #endregion
    }
}
