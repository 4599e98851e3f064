-- Chain Gun bullet (also the Satellite Turret's): small, fast, low damage.
ChainGunBullet.ProjectileType = "Bullet"
ChainGunBullet.Damage = 5
ChainGunBullet.Lifetime = 1.2
ChainGunBullet:addCollideWith("Player")
ChainGunBullet:addCollideWith("Building")
ChainGunBullet:addCollideWith("Planet")
ChainGunBullet:addCollideWith("Shield")

ChainGunBullet:bindConstructor(function(bullet)
    local self = { this = bullet }
    bullet.rigidbody.constraints = 0 -- RigidbodyConstraints.None: the bullet flies with its velocity
    bullet:createSphereCollider(0.15)
    -- Dies on planets and shields, and on the players and buildings it damages (not on its owner).
    function self.OnHit(collider, tag, position, damage)
        if (tag ~= "Player" and tag ~= "Building" or damage) and not bullet:getIsDead() then bullet:kill() end
    end
    return self
end)
