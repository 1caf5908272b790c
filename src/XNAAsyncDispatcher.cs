/*
 * Keeps XNA's FrameworkDispatcher running inside the phone app. It updates once on construction,
 * then on every tick of a DispatcherTimer that runs between StartService and StopService.
 */
using System;
using System.Windows;
using System.Windows.Threading;
using Microsoft.Xna.Framework;

namespace Wobbulator
{
    public class XNAAsyncDispatcher : IApplicationService
    {

        private DispatcherTimer _frameworkDispatcherTimer;

        public XNAAsyncDispatcher(TimeSpan dispatchInterval)
        {

            /*
             * Call FrameworkDispatcher.Update() to enable
             * key Xna events and periodic tasks.
             */
            FrameworkDispatcher.Update();

            // XNA audio events such as DynamicSoundEffectInstance.BufferNeeded are delivered
            // through these updates, so the interval sets how often they can arrive.
            _frameworkDispatcherTimer = new DispatcherTimer();
            _frameworkDispatcherTimer.Tick += frameworkDispatcherTimer_Tick;
            _frameworkDispatcherTimer.Interval = dispatchInterval;

        }

        void IApplicationService.StartService(ApplicationServiceContext context)
        {
            _frameworkDispatcherTimer.Start();
        }

        void IApplicationService.StopService()
        {
            _frameworkDispatcherTimer.Stop();
        }

        private void frameworkDispatcherTimer_Tick(object sender, EventArgs e)
        {
            FrameworkDispatcher.Update();
        }
    }
}
