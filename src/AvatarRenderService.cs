using System;
using UniRx;
using UnityEngine;

/// <summary>
/// Renders avatars to textures, one frame after the request. Rendering itself lies with the
/// engine, so the texture is blank.
/// </summary>
public class AvatarRenderService {
    public void GetTextureForAvatarAsync(Avatar avatar, Texture target, Action<Texture> done) {
        Observable.TimerFrame(1).Subscribe(_ => done(target ?? new Texture2D(256, 256) { name = avatar.DisplayName.Value }));
    }
}
