using UnityEngine;

/// <summary>
/// Counts down from StartMinutes:StartSeconds by Time.deltaTime on each Tick. The callback runs on
/// every Tick.
/// </summary>
internal class DownTimer
{
	public int StartMinutes { get; set; } = 2;
	public float StartSeconds { get; set; } = 0;

	public int Minutes { get; private set; } = 0;
	public float Seconds { get; private set; } = 0;

	private bool running = false;

	private DownTimerCallback callback = null;

	public delegate void DownTimerCallback(DownTimer timer);

	public void Begin(DownTimerCallback callback)
    {
		// Calling Begin while running is ignored, and the first callback is kept.
		if(running)
        {
			return;
        }

		this.callback = callback;

		Minutes = StartMinutes;
		Seconds = StartSeconds;

		running = true;
    }

	public bool Done { get; private set; } = false;

	private void ZeroOut()
    {
		Minutes = 0;
		Seconds = 0;

		running = false;

		Done = true;
    }

	public void Tick()
    {
		if(!running)
        {
			return;
        }

		// Decrement the seconds

		Seconds -= Time.deltaTime;

		// If it went below 0, then decrement minutes

		if(Seconds < 0)
        {
			// If itwent below zero minutes, we are done!

			if(Minutes == 0)
            {
				ZeroOut();
				// Runs once more after ZeroOut, so listeners see 0:00 and Done set to true.
				callback?.Invoke(this);
				return;
            }

			// Decrement Minutes and add 60 -> Seconds

			Minutes -= 1;
			// For example, 2:00 minus 0.02 gives -0.02 seconds, which becomes 1 minute and 59.98
			// seconds.
			Seconds += 60;
        }

		// Invoke the callback (i.e. if callback != null)

		callback?.Invoke(this);
    }
}
