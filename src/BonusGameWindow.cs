/*
 * Window that closes itself after showing for just over two seconds.
 */
using UnityEngine;

public class BonusGameWindow : BaseWindow
{
	private float _time;
	
    public BonusGameWindow()
	{
	}

    private void Update()
    {
        _time += Time.deltaTime;
        if (_time > 2)
        {
            _time = 0;
            OnWindowClose();
        }
    }
}
