using System;
using System.Windows.Forms;
using System.Drawing;

namespace TeltaTia
{
    /// <summary>
    /// Slides the target form into _bounds and, when an interval is given, slides it back out and
    /// hides it once that interval has passed. The current and previous statuses share the single
    /// _status field.
    /// </summary>
    public class ControlAnimator:IDisposable
    {
        #region Private Members

        /// <summary>
        /// The control which is to be animated.
        /// </summary>
        private Form _target = null;

        /// <summary>
        /// The owner window of the form.
        /// </summary>
        private IWin32Window _owner = null;

        /// <summary>
        /// The bounds formthe form/ctrol which is supported by animator.
        /// </summary>
        private Rectangle _bounds;

        /// <summary>
        /// Direction in which the control is to be animated.
        /// </summary>
        private AnimateDirection _direction;

        /// <summary>
        /// Timer used for auto animation after a particular interval
        /// </summary>
        private Timer _timer;

        /// <summary>
        /// Interval after which the animation is shown
        /// </summary>
        private int _interval;

        /// <summary>
        /// A flag to stop the animation in middle
        /// </summary>
        private bool _stopAnimatingBackward=false;

        /// <summary>
        /// Previous animation direction
        /// </summary>
        private AnimateStatus _previousStatus
        {
            // Each setter clears only its own bits and ORs the new value in, so an assigned value
            // must lie within its own mask or it overwrites the other status.
            get { return _status & AnimateStatus.StatusMask; }
            set { _status = (_status & AnimateStatus.DirMask) | value; }
        }

        /// <summary>
        /// Current animation direction.
        /// </summary>
        private AnimateStatus _currentStatus
        {
            get { return _status & AnimateStatus.DirMask; }
            set { _status = (_status & AnimateStatus.StatusMask) | value; }
        }

        /// <summary>
        /// This integer will bear the current status and previous status
        /// </summary>
        private AnimateStatus _status = AnimateStatus.AnimatingNone;

        #endregion

        #region Constructor
        /// <summary>
        /// Creates an Instance of Control Animator
        /// </summary>
        /// <param name="target">The form to be animated.</param>
        /// <param name="owner">The owner window.</param>
        /// <param name="bounds">Actual bounds. How the form must appear after animation.</param>
        /// <param name="direction">like from bottom to up, left to right and so on.</param>
        /// <param name="animateBackAfterInterval">A new time interval. If 0 then there will be no change.</param>
        public ControlAnimator(Form target, IWin32Window owner, Rectangle bounds, AnimateDirection direction, int animateBackAfterInterval=0)
        {
            _target = target;
            _owner = owner;
            _bounds = bounds;
            _direction = direction;
            _interval = animateBackAfterInterval;
        }

        /// <summary>
        /// Create an Instance of the control Animator
        /// </summary>
        /// <param name="target">The Form to be animated.</param>
        /// <param name="pt">The Point x,y indicating from where the animation should start.</param>
        /// <param name="direction">like from bottom to up, left to right and so on.</param>
        /// <param name="animateBackAfterInterval">A new time interval. If 0 then there will be no change.</param>
        public ControlAnimator(Form target,IWin32Window owner, Point pt, AnimateDirection direction, int animateBackAfterInterval=0)
        {
            _target = target;
            _owner = owner;
            // The final size is the form's size at construction time; later resizes of the form
            // are not picked up.
            this._bounds = new Rectangle(pt, _target.Size);
            _direction = direction;
            _interval = animateBackAfterInterval;
        }

        #endregion


        #region Public Methods
        /// <summary>
        /// Animates ths control
        /// </summary>
        public void Animate()
        {
            try
            {
                // Repeat calls while sliding in are ignored.
                if (_currentStatus == AnimateStatus.AnimatingForward)
                    return;

                // This can be reached while the backward slide is still running, because that loop
                // pumps messages through Application.DoEvents. The flag tells the running loop to
                // return. Marking the previous status as backward makes the forward pass cover
                // only the remaining distance.
                if (_currentStatus == AnimateStatus.AnimatingBackward)
                {
                    _stopAnimatingBackward = true;
                    _previousStatus = AnimateStatus.AnimatedBackward;
                    animate(true);
                }
                else
                {
                    // Only AnimatingNone starts a slide. Once a slide has completed, the previous
                    // status is AnimatedForward or AnimatedBackward and this call does nothing.
                    switch (_previousStatus)
                    {
                        case AnimateStatus.AnimatingNone:
                            // The form is shown before it is collapsed to zero size, so it grows
                            // from nothing into _bounds.
                            _target.Show(_owner);
                            _target.Size = Size.Empty;
                            animate(true);
                            break;
                    }
                }
            }
            catch
            {
                // do nothing
            }
        }

        #endregion

        #region Private Methods
        /// <summary>
        /// Actual implementation of the animation
        /// </summary>
        /// <param name="forward">If true it is forward else backward</param>
        private void animate(bool forward)
        {
            try
            {
                // set the current animation state
                _currentStatus = forward ? AnimateStatus.AnimatingForward : AnimateStatus.AnimatingBackward;

                // if timer is not null then stop the timer.
                if (_timer != null)
                    _timer.Stop();

                // An axis not named in _direction gets its full size at once. sizeDir is reused
                // below and, after the next line, holds only the vertical part that the loop
                // tests.
                AnimateDirection sizeDir = _direction & AnimateDirection.HorzMask;
                if (sizeDir == AnimateDirection.None) // horizontal direction is not set.
                    _target.Width = _bounds.Width;

                sizeDir = _direction & AnimateDirection.VertMask;
                if (sizeDir == AnimateDirection.None) // vertical direction is not set.
                    _target.Height = _bounds.Height;

                // Anchors the bottom edge on _bounds.Bottom, so the form grows upward.
                if (sizeDir == AnimateDirection.VertDownToUp)
                    _target.Location = new Point(_bounds.Left, _bounds.Bottom - _target.Height);

                // Pixels moved per step along the longer side.
                int animationStep = 2;

                // actual width will be the width of the bounding rectangle.
                int actualWidth = _bounds.Width;
                int actualHeight = _bounds.Height;

                // check for the animating backward case.
                if (_currentStatus == AnimateStatus.AnimatingForward && _previousStatus == AnimateStatus.AnimatedBackward)
                {
                    // Resuming after an interrupted backward slide: with a bounds height of 200
                    // and a current height of 80, only 120 remain.
                    actualWidth = _bounds.Width - _target.Width;
                    actualHeight = _bounds.Height - _target.Height;
                }

                // get the number of setps for the animaion.
                double numSteps = (double)Math.Max(actualWidth, actualHeight) / animationStep;
                double widthStep = actualWidth / numSteps;
                double heightStep = actualHeight / numSteps;

                // set the initial values for the animation
                double aniLeft = _target.Left;
                double aniTop = _target.Top;
                double aniWidth = _target.Width;
                double aniHeight = _target.Height;

                // The bound is inclusive, so 150 steps run 151 iterations.
                for (int i = 0; i <= numSteps; i++)
                {
                    // Each axis named in _direction grows (or shrinks) by its step. The edge the
                    // slide starts from stays on _bounds: the top is recomputed from the truncated
                    // height so the bottom edge stays on _bounds.Bottom, and likewise the left edge
                    // for a right-to-left slide.
                    if ((_direction & AnimateDirection.HorzMask) != AnimateDirection.None)
                        aniWidth = aniWidth + (forward ? widthStep : -widthStep);
                    if (sizeDir != AnimateDirection.None)
                        aniHeight = aniHeight + (forward ? heightStep : -heightStep);
                    aniLeft = (_direction & AnimateDirection.HorzMask) == AnimateDirection.HorzRightToLeft ? _bounds.Right - (int)aniWidth : _bounds.Left;
                    aniTop = sizeDir == AnimateDirection.VertDownToUp ? _bounds.Bottom - (int)aniHeight : _bounds.Top;

                    // The flag is checked both before and after DoEvents, because a call to
                    // Animate made during DoEvents sets it. Only the backward slide stops on it;
                    // the forward pass that call starts runs to its end.
                    if (_stopAnimatingBackward && !forward)
                    {
                        _stopAnimatingBackward = false;
                        return;
                    }

                    _target.Left = (int)aniLeft;
                    _target.Top = (int)aniTop;
                    _target.Width = (int)aniWidth;
                    _target.Height = (int)aniHeight;

                    // make sure we update the control, this will 
                    // also help the user to do any other task 
                    // while the animation is going.
                    Application.DoEvents();

                    if (_stopAnimatingBackward && !forward)
                    {
                        _stopAnimatingBackward = false;
                        return;
                    }
                }

                // This is reached only when the loop ran to the end without being stopped.
                _currentStatus = AnimateStatus.AnimatingNone;
                _previousStatus = forward ? AnimateStatus.AnimatedForward : AnimateStatus.AnimatedBackward;
            }
            catch
            {
                // do nothing
            }
            finally
            {
                // once the animation is over check the interval and try 
                // auto animate backwards after that interval.
                if (forward && _interval > 0)
                {
                    // The timer is created once and restarted after every forward pass, even one
                    // that threw or was stopped.
                    if (_timer == null)
                    {
                        _timer = new Timer();
                        _timer.Interval = _interval;
                        _timer.Tick += new EventHandler(this._timer_Tick);
                    }
                    _timer.Start();
                }
            }
        }

        /// <summary>
        /// The Interval timer elapsed event
        /// </summary>
        /// <param name="sender">The Timer object.</param>
        /// <param name="e">EvetArgs</param>
        private void _timer_Tick(object sender, EventArgs e)
        {
            // The timer fires only once. It is disposed here, and the next forward pass creates a
            // new one.
            if (_timer != null)
            {
                _timer.Stop();
                _timer.Dispose();
                _timer = null;
            }

            try
            {
                animate(false);
            }
            catch
            {
                // DO NOTHING
            }
            finally
            {
                // The form is hidden after the backward slide returns, even if it threw, unless a
                // forward pass started during the slide has shown it again.
                if (_target != null && _target.IsHandleCreated && _status != (AnimateStatus.AnimatingNone | AnimateStatus.AnimatedForward))
                {
                    _target.Hide();
                }
            }
        }

        #endregion



        #region IDisposable Members

        /// <summary>
        /// Dispose of the resouces of the object.
        /// </summary>
        public void Dispose()
        {
            // Only the timer is released; the target form stays with the caller.
            if (_timer != null)
                _timer.Dispose();

            _timer = null;
        }

        #endregion
    }
}
