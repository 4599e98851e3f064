-- Discharger lightning: a line that runs through players and stops at planets and enemy shields.
LightningLine.ProjectileType = "Line"
LightningLine.Damage = 25
LightningLine.Lifetime = 0.2
LightningLine.HasCollider = false

LightningLine:bindConstructor(function(line)
    local self = { this = line }
    -- Returns whether the line goes on past this collider.
    function self.OnRaycastHit(startPoint, hitPoint, collider)
        return collider.tag == "Player" or collider.attachedRigidbody == line.OwningPlayer.rigidbody
    end
    function self.OnLocalCreate()
        LightningFx.newLightningWithStartEnd(Vector2.ToVector3(line:getPosition()), Vector2.ToVector3(line:getTarget()))
    end
    return self
end)
