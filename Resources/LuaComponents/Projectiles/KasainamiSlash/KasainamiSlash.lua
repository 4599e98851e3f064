-- Kasainami slash: a wide, heavy melee hitbox toward the mouse, hurting each player once.
KasainamiSlash.ProjectileType = "Melee"
KasainamiSlash.Damage = 30
KasainamiSlash.Lifetime = 0.25
KasainamiSlash.OnlyDealDamageOnce = true
KasainamiSlash.FollowSource = true
KasainamiSlash:addCollideWith("Player")
KasainamiSlash:addCollideWith("Building")

KasainamiSlash:bindConstructor(function(slash)
    slash:createSphereCollider(1.6)
    return { this = slash }
end)
