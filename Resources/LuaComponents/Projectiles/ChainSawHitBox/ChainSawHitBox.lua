-- Chain Saw hitbox: a short-lived melee hitbox toward the mouse, hurting each player once.
ChainSawHitBox.ProjectileType = "Melee"
ChainSawHitBox.Damage = 8
ChainSawHitBox.Lifetime = 0.15
ChainSawHitBox.OnlyDealDamageOnce = true
ChainSawHitBox.FollowSource = true
ChainSawHitBox:addCollideWith("Player")
ChainSawHitBox:addCollideWith("Building")

ChainSawHitBox:bindConstructor(function(hitBox)
    hitBox:createSphereCollider(1.2)
    return { this = hitBox }
end)
